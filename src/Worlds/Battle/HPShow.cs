/*
 * Battle-world part that owns the HP bar input and output halves and forwards lifecycle and update
 * calls to them. Preload must run before those halves exist. It instantiates the HP panel prefab
 * and names it HPShowPanel so HPShowOutput can find it. It then points the panel's canvas at the
 * main camera and only after that constructs the output and the input.
 */
using EVLARO.Play;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Worlds.Battle
{
    public class HPShow : Part<BattleWorld>
    {
        private HPShowInput _partInput;
        private HPShowOutput _partOutput;
        public HPShow(WorldBase worldBase) : base(worldBase)
        {
        }

        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // The null-conditional calls let OnEnable and LogicUpdate run before Preload has
            // created the halves.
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

        public override void LogicUpdate()
        {
            _partInput?.LogicUpdate();
            _partOutput?.LogicUpdate();
        }

        public async Task<GameObject> Preload()
        {
            var task = Addressables.InstantiateAsync("Worlds/Battle/HPShow/Panel").Task;
            var parent = await task;
            // This name must match the GameObject.Find lookup in HPShowOutput's constructor, which
            // runs just below.
            parent.name = "HPShowPanel";
            parent.GetComponent<Canvas>().worldCamera = Camera.main;
            _partOutput = new HPShowOutput(_world);
            _partInput = new HPShowInput(_world);
            // Awaiting the already finished task again returns the same panel instance.
            return await task;
        }
    }
}
