/*
 * Tracks whether a soldier or a tower is shown in the info panel and turns back-key presses, and
 * mouse clicks while a soldier is shown, into SoldierInfo_Hide broadcasts.
 */
using EVLARO.Play;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Worlds.Battle
{
    public class SoldierInfoPartInput : IPartInput
    {
        private BattleWorld _world;
        /// <summary>
        /// Holds the payload of the last show message and is null while nothing is shown.
        /// </summary>
        private object _showObj;

        public SoldierInfoPartInput(BattleWorld world)
        {
            _world = world;
        }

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

        private void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.SoldierInfo_ShowSoldier,onSoldierInfo_ShowSoldier);
            _world.Messenger.Add(BattleWorldMsgID.SoldierInfo_ShowTower, onSoldierInfo_ShowTower);
            _world.Messenger.Add(BattleWorldMsgID.SoldierInfo_Hide, onSoldierInfo_Hide, 12);
        }
        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.SoldierInfo_ShowSoldier, onSoldierInfo_ShowSoldier);
            _world.Messenger.Remove(BattleWorldMsgID.SoldierInfo_ShowTower, onSoldierInfo_ShowTower);
            _world.Messenger.Remove(BattleWorldMsgID.SoldierInfo_Hide, onSoldierInfo_Hide);
        }

        private void onSoldierInfo_Hide(object obj)
        {
            // The back-key handler is removed here, so the back key no longer hides anything until
            // the next show message.
            _world.Messenger.Remove(BattleWorldMsgID.OnBackKey, onClickBackKey);
            _showObj = null;
        }
        private void onSoldierInfo_ShowTower(object obj)
        {
            _world.Messenger.Add(BattleWorldMsgID.OnBackKey, onClickBackKey, 12);
            _showObj = obj;
        }
        private void onSoldierInfo_ShowSoldier(object obj)
        {
            _world.Messenger.Add(BattleWorldMsgID.OnBackKey, onClickBackKey, 12);
            _showObj = obj;
        }
        private void onClickBackKey(object obj)
        {
            // This broadcast reaches onSoldierInfo_Hide, which then removes this very handler.
            _world.Messenger.Broadcast(BattleWorldMsgID.SoldierInfo_Hide, null);
        }

        public void LogicUpdate()
        {
            // Only a shown SoldierBase closes on a left or right mouse press; a shown tower stays
            // open until the back key or another hide message.
            if (_showObj!=null&&_showObj is SoldierBase)
            {
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
                {
                    _world.Messenger.Broadcast(BattleWorldMsgID.SoldierInfo_Hide, null);
                }
            }
        }
    }
}
