/*
 * Shows and hides the difficulty panel. The panel is hidden on enable and shown with PanelEffect
 * when OpenDifficultyPanel arrives, which also registers a back-key handler. A selection, a
 * DiffiucltySelect_Hide message or the back key all lead to onDiffiucltySelect, which hides the
 * panel and unregisters that handler.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;

namespace Worlds.GameMap {
    public class DiffiucltySelectPartOutput : IPartOutput {
        GameMapWorld _world;
        DiffiucltySelectPartPanelComps _comps;
        public DiffiucltySelectPartOutput(GameMapWorld world) {
            _world = world;
        }

        public void Dispose() {
            _world = null;
        }

        public void OnEnable() {
            if (_comps == null) {
                _comps = GameObject.Find("DiffiucltySelectPartPanel").GetComponent<DiffiucltySelectPartPanelComps>();
            }
            _comps.gameObject.SetActive(false);
            addListener();
        }

        public void OnDisable() {
            removeListener();
        }

        void addListener() {
            _world.Messenger.Add(GameMapWorldMsgID.DiffiucltySelect, onDiffiucltySelect);
            _world.Messenger.Add(GameMapWorldMsgID.OpenDifficultyPanel, onOpenDifficultyPanel);
            // Hide shares the selection handler, because closing looks the same in both cases.
            _world.Messenger.Add(GameMapWorldMsgID.DiffiucltySelect_Hide, onDiffiucltySelect);
        }

        void removeListener() {
            _world.Messenger.Remove(GameMapWorldMsgID.DiffiucltySelect, onDiffiucltySelect);
            _world.Messenger.Remove(GameMapWorldMsgID.OpenDifficultyPanel, onOpenDifficultyPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.DiffiucltySelect_Hide, onDiffiucltySelect);

        }

        void onOpenDifficultyPanel(object obj) {
            _comps.PanelEffect.Show();
            // Passes 10 as the third argument, and the handler stays registered only while the
            // panel is open.
            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, onBackKey, 10);
        }

        void onDiffiucltySelect(object obj) {
            _comps.PanelEffect.Hide();
            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, onBackKey);
        }

        /// <summary>
        /// Calls Abort on OnBackKey, then closes with a null payload, which the hide handler
        /// ignores.
        /// </summary>
        void onBackKey(object obj) {
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            onDiffiucltySelect(null);
        }

        public void LogicUpdate() {
        }
    }
}
