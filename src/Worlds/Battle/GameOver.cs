/*
 * Game-over part that starts an asynchronous Addressables instantiate of the panel prefab from its
 * constructor and creates its Input and Output sub-parts only when that finishes. Until then the
 * sub-parts are null, so each lifecycle call null-checks them. If the load completes while the
 * part is enabled, the sub-parts are enabled on the spot.
 */
using EVLARO;
using EVLARO.Play;
using UnityEngine.AddressableAssets;
using UnityEngine;

namespace Worlds.Battle
{
    public class GameOver : Part<BattleWorld>
    {
        private GameOverInput _partInput;
        private GameOverOutput _partOutput;

        public GameOver(WorldBase worldBase) : base(worldBase)
        {
            loadPanel();
        }

        public override void Dispose()
        {
            // The parts are still null if disposed before loadPanel finishes.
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
            // Null-checked like OnEnable, since disabling may happen before the panel loads.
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

        private async void loadPanel()
        {
            // Instantiated with no parent and with handle tracking on, so the instance can later
            // be freed through Addressables.ReleaseInstance.
            var prefab = await Addressables.InstantiateAsync("Worlds/Battle/GameOver/Panel", null, false, true).Task;
            prefab.name = "GameOverPanel";
            prefab.SetActive(true);
            _partInput = new GameOverInput(_world);
            _partOutput = new GameOverOutput(_world);
            // Covers an OnEnable that ran before the load finished and found the sub-parts null.
            if (Enabled)
            {
                _partInput.OnEnable();
                _partOutput.OnEnable();
            }
        }


    }

}
