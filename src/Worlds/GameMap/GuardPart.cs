/*
 * Owns the guard panel's input and output handlers and forwards the Part lifecycle to them.
 * Proload instantiates the panel prefab and names it GuardPanel, the name both handlers look up in
 * OnEnable, so it must finish before the part is enabled.
 */
using System.Threading.Tasks;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.GameMap
{
    public class GuardPart : Part<GameMapWorld>
    {
        GuardPartInput _partInput;
        GuardPartOutput _partOutput;

        #region 生命周期

        public GuardPart(WorldBase worldBase) : base(worldBase)
        {
            _partInput = new GuardPartInput(_world);
            _partOutput = new GuardPartOutput(_world);
        }

        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // Input is enabled before output. Output hides the panel, and GameObject.Find skips
            // inactive objects, so on the first enable input must find the panel while it is still
            // active.
            _partInput?.OnEnable();
            _partOutput?.OnEnable();
            addListener();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            _partInput.OnDisable();
            _partOutput.OnDisable();
            removeListener();
        }

        private void addListener()
        {

        }

        private void removeListener()
        {

        }


        #endregion
        #region 加载和资源
        public async Task<GameObject> Proload()
        {
            var go = await Addressables.InstantiateAsync("Worlds/GameMap/GuardPart/GuardPanel").Task;
            go.name = "GuardPanel";
            return go;
        }
        #endregion
    }
}
