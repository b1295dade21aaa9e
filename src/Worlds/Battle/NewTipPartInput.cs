/*
 * Input half of the new-tip part. It wires the soldier box's close button to broadcast
 * NewTip_HideSoldierBox, which the output half handles. The panel is found by the name Preload
 * gives it on the first OnEnable and is then cached, so later enables reuse the same reference.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;

namespace Worlds.Battle
{
	public class NewTipPartInput : IPartInput
    {
        private BattleWorld _world;
        private NewTipPanelComps _comps;

        public NewTipPartInput(BattleWorld world)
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
                _comps = GameObject.Find("NewTipPartPanel").GetComponent<NewTipPanelComps>();
            }
            this.addListener();
        }
        public void OnDisable()
        {
            this.removeListener();
        }


        private void addListener()
        {
            _comps.SoldierComps.Close.onClick.AddListener(onClickCloseSoldierBox);


        }
        private void removeListener()
        {
            _comps.SoldierComps.Close.onClick.RemoveListener(onClickCloseSoldierBox);
        }

        private void onClickCloseSoldierBox()
        {
            _world.Messenger.Broadcast(BattleWorldMsgID.NewTip_HideSoldierBox, null);
        }

        public void LogicUpdate()
        {
        }
    }
}
