/*
 * This battle world part owns the main HUD. Preload instantiates the panel prefab asynchronously
 * and only then creates the input and output halves, so those fields stay null until it finishes.
 * OnEnable and LogicUpdate use null-conditional calls to cover that gap. Dispose and OnDisable
 * assume Preload has completed.
 */
using System.Threading.Tasks;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    public class MainPanel : Part<BattleWorld>
    {
        public MainPanelComps UIComps;

        private MainPanelInput _partInput;
        private MainPanelOutput _partOutput;

        public MainPanel(WorldBase worldBase) : base(worldBase)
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
            var loni = Addressables.InstantiateAsync("Worlds/Battle/MainPanel/Panel");
            var panel = await loni.Task;

            // The panel must be named "MainPanel" and active before the constructors below run,
            // because both look it up with GameObject.Find.
            panel.name = "MainPanel";
            panel.GetComponent<Canvas>().worldCamera = Camera.main;
            panel.SetActive(true);
            UIComps = panel.GetComponent<MainPanelComps>();
            _partOutput = new MainPanelOutput(_world);
            _partInput = new MainPanelInput(_world);

            // If the part was enabled before loading finished, its earlier OnEnable reached null
            // halves, so they are enabled here instead.
            if (Enabled)
            {
                _partInput.OnEnable();
                _partOutput.OnEnable();
            }

            _world.Terrain.InitWeather();
            return panel;
        }

        public void BuffChange(Weather weather)
        {
            _partOutput.BuffChange(weather);
        }
    }
}
