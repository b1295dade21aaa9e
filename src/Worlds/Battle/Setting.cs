/*
 * Owns the in-battle settings panel. It loads the panel from Addressables, then builds
 * SettingInput for the buttons and SettingOutput for showing and hiding the panel. Enable,
 * disable, update and dispose calls are forwarded to both once they exist.
 */
using EVLARO.Play;
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    /// <summary>
    /// 设置层
    /// 1.设置中心
    /// </summary>
    public class Setting : Part<BattleWorld>
    {
        private SettingInput _partInput;
        private SettingOutput _partOutput;
        /// <summary>
        /// Set by Dispose, so a panel that finishes loading afterwards is released instead of wired
        /// up.
        /// </summary>
        private bool _disposed;

        public Setting(WorldBase worldBase) : base(worldBase)
        {
            // Loads without awaiting, so _partInput and _partOutput stay null until the panel
            // arrives; every method here null-checks them.
            loadPanel();
        }

        public override void Dispose()
        {
            _disposed = true;
            _partInput?.Dispose();
            _partOutput?.Dispose();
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
            _partInput?.OnDisable();
            _partOutput?.OnDisable();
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

        /// <summary>
        /// The instance must be named SettingPanel before the input and output are built, because
        /// both look it up by that name. If the part was enabled while loading, OnEnable has
        /// already run with null members, so it is replayed here for the new objects.
        /// </summary>
        private async void loadPanel()
        {
            Task<GameObject> _task = Addressables.InstantiateAsync("Worlds/Battle/Setting/Panel", null, false, true).Task;
            GameObject asset = await _task;
            if (_disposed)
            {
                Addressables.ReleaseInstance(asset);
                return;
            }

            asset.name = "SettingPanel";
            asset.SetActive(true);

            _partInput = new SettingInput(_world);
            _partOutput = new SettingOutput(_world);


            if (Enabled)
            {
                _partInput.OnEnable();
                _partOutput.OnEnable();

            }
        }

    }
}
