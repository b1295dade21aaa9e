/*
 * Loads the main panel prefab asynchronously through Addressables, names it, and then builds the
 * input and output that find it by that name. Enable and disable calls are forwarded to both, but
 * only once they exist. If the part became enabled before loading finished, they are enabled when
 * the load completes.
 */
using EVLARO.Play;
using System;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;

namespace Worlds.GameMap
{
    public class MainPanelPart : Part<GameMapWorld>
    {
        MainPanelPartInput _partInput;
        MainPanelPartOutput _partOutput;

        public MainPanelPart(WorldBase worldBase) : base(worldBase)
        {
            loadPanel();
        }

        public override void Dispose()
        {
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
            // Like OnEnable these calls use null checks, since the part may be disabled before the
            // panel has loaded.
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
            _partInput.LogicUpdate();
            _partOutput.LogicUpdate();
        }
        private async void loadPanel()
        {
            var task = Addressables.InstantiateAsync("Worlds/GameMap/MainPanelPart/Panel").Task;
            await task;
            // The name must be set before the constructors below run, because both look the panel
            // up as "MainPanel".
            task.Result.name = "MainPanel";
            _partInput = new MainPanelPartInput(_world);
            _partOutput = new MainPanelPartOutput(_world);
            // An OnEnable that ran before the load finished reached nothing through its null
            // checks, so the input and output are enabled here to catch up.
            if (Enabled)
            {
                _partInput.OnEnable();
                _partOutput.OnEnable();
            }
           
        }
    }
}
