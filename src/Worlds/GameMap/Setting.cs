/*
 * Part that owns the settings panel's input and output halves and forwards Dispose, OnEnable and
 * OnDisable to both. Proload instantiates the panel prefab by address and names it "SettingPanel",
 * the name both halves look up on their first OnEnable. It must therefore finish before they are
 * enabled.
 */
using EVLARO.Play;
using System;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;

namespace Worlds.GameMap
{
    public class Setting : Part<GameMapWorld>
    {
        private SettingInput _partInput;
        private SettingOutput _partOutput;

        public Setting(WorldBase worldBase) : base(worldBase)
        {
            _partInput = new(_world);
            _partOutput = new(_world);
        }
        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }
        public override void OnEnable()
        {
            base.OnEnable();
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
        public async Task<UnityEngine.GameObject> Proload()
        {
            var instance = await Addressables.InstantiateAsync("Worlds/GameMap/Setting/SettingPanel", trackHandle: true).Task;
            // Resets the "(Clone)" name so GameObject.Find("SettingPanel") in SettingInput and
            // SettingOutput finds it.
            instance.name = "SettingPanel";

            return instance;
        }
    }
}
