/*
 * Turns equipment panel button clicks into world messenger broadcasts without data: equip sends
 * BtnEquip, remove sends BtnEquipRemove and close sends CloseEquipPanel. The panel must already be
 * in the scene under the name EquipmentPartPanel when this is constructed. Listeners are added in
 * OnEnable and removed in OnDisable, so the two calls need to alternate or handlers would be
 * doubled.
 */
using UnityEngine;
using EVLARO.Core;
using EVLARO.Play;

namespace Worlds.GameMap
{
    public class EquipmentPartInput : IPartInput
    {
        GameMapWorld _world;
        EquipmentPartComps _comps;

        public EquipmentPartInput(GameMapWorld world)
        {
            _world = world;
            // GameObject.Find only finds active objects, so the panel must be active when this is
            // constructed.
            _comps = GameObject.Find("EquipmentPartPanel").GetComponent<EquipmentPartComps>();
        }

        #region interface
        public void Dispose()
        {
            _world = null;
        }
        public void OnEnable()
        {
            addListener();
        }
        public void OnDisable()
        {
            removeListener();
        }
        #endregion

        #region listener
        private void addListener()
        {
            _comps.btnEquip.onClick.AddListener(onClickEquip);
            _comps.btnRemove.onClick.AddListener(onClickRemove);
            _comps.btnClose.onClick.AddListener(onClickClose);
        }

        private void removeListener()
        {
            // Removes the same method groups added in addListener.
            _comps.btnEquip.onClick.RemoveListener(onClickEquip);
            _comps.btnRemove.onClick.RemoveListener(onClickRemove);
            _comps.btnClose.onClick.RemoveListener(onClickClose);
        }
        #endregion

        #region function
        private void onClickClose()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.CloseEquipPanel);
        }
        private void onClickEquip()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.BtnEquip);

        }
        private void onClickRemove()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.BtnEquipRemove);
        }

        #endregion

        public void LogicUpdate()
        {

        }
    }
}
