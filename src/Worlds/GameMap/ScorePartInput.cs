/*
 * Forwards the score panel's close button to the world messenger as Score_ClosePanel, which
 * ScorePartOutput handles by hiding the panel. The panel is found by name on the first enable and
 * cached. The click listener is added on each enable and removed on each disable, so paired calls
 * leave a single subscription.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class ScorePartInput : IPartInput
    {
        private GameMapWorld _world;
        private ScorePartPanelComps _comps;

        public ScorePartInput(GameMapWorld world)
        {
            _world = world;
        }
        public void Dispose()
        {
            _world = null;
        }
        public void OnEnable()
        {
            if (_comps == null)
            {
                _comps = GameObject.Find("ScorePartPanel").GetComponent<ScorePartPanelComps>();
            }
            addListener();
        }
        public void OnDisable()
        {
            removeListener();
        }
        private void addListener()
        {
            _comps.Close.onClick.AddListener(onClickClose);
        }
        private void removeListener()
        {
            _comps.Close.onClick.RemoveListener(onClickClose);
        }


        public void LogicUpdate()
        {
        }

        private void onClickClose()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.Score_ClosePanel);
        }
    }
}
