/*
 * Turns camp panel button clicks into messages broadcast on the world's Messenger, where
 * CampPartOutput handles them. The panel components are found through the object named "CampPanel"
 * on the first OnEnable and then cached. The input's OnEnable runs before the output's, and the
 * output then deactivates the panel. Each button listener added on enable is removed on disable,
 * so repeated enable cycles do not stack handlers.
 */
using EVLARO.Play;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.GameMap
{
    public class CampPartInput : IPartInput
    {
        private GameMapWorld _world;
        private CampPartPanelComps _comps;

        public CampPartInput(GameMapWorld world)
        {
            this._world = world;
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            if (_comps == null)
            {
                // GameObject.Find only returns active objects. On the first enable the panel must
                // still be active, which holds because CampPart enables this input before the
                // output hides the panel.
                _comps = GameObject.Find("CampPanel").GetComponent<CampPartPanelComps>();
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
            _comps.btnReset.onClick.AddListener(onClickReset);
            // The talent buttons are re-initialized with the world on every enable. This is not a
            // listener, so removeListener has no counterpart for it.
            _comps.btnTalents.ForEach(t => t.Init(_world));
            _comps.btnScene.onClick.AddListener(onOpenScene);
            _comps.CloseScene.onClick.AddListener(onCloseScene);
            _comps.btnDay.onClick.AddListener(onClickDay);
            _comps.btnNight.onClick.AddListener(onClickNight);
        }

        private void removeListener()
        {
            _comps.Close.onClick.RemoveListener(onClickClose);
            _comps.btnReset.onClick.RemoveListener(onClickReset);
            _comps.btnScene.onClick.RemoveListener(onOpenScene);
            _comps.CloseScene.onClick.RemoveListener(onCloseScene);
            _comps.btnDay.onClick.RemoveListener(onClickDay);
            _comps.btnNight.onClick.RemoveListener(onClickNight);
        }
        private void onOpenScene()
        {
            // The scene, day, night, close and reset handlers broadcast with no payload. The
            // matching CampPartOutput handlers ignore their argument.
            _world.Messenger.Broadcast(GameMapWorldMsgID.Openscene_Camp);
        }
        private void onCloseScene()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.Closescene_Camp);
        }
        private void onClickDay()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.ClickDay_Camp);
        }
        private void onClickNight()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.ClickNight_Camp);
        }

        private void onClickClose()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.CloseCampPanel);
        }

        private void onClickCart()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.OpenCartPanel);
        }

        private void onClickReset()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.ResetTalentTree);
        }

        public void LogicUpdate()
        {
        }
    }
}
