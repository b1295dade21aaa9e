/*
 * Updates the login panel's view from messenger messages. OnClickLogin toggles the record list and
 * its background together, and UIMaskOpen and UIMaskClose show and hide the mask. Creating or
 * deleting a record rebuilds the list items from GameRecordDatas. While the list is open, it
 * registers an OnBackKey handler with order argument 9 that closes the list again. Creating a
 * record at once broadcasts JoinRecord for the newest record, so a new save is entered right away.
 */
using System;
using System.Collections.Generic;
using EVLARO.Core;
using EVLARO.Play;
using Worlds.GameMap;
using UnityEngine;

namespace Worlds.Login
{
    public class LoginPartOutput : IPartOutput, IDisposable, IEnabled, ILogicUpdate
    {
        private LoginWorld      _world;
        private LoginPanelComps _panelComps;

        public LoginPartOutput(LoginWorld world)
        {
            _world = world;
            _panelComps = GameObject.Find("LoginPanel").GetComponent<LoginPanelComps>(); 
            // Both start hidden, which onClickLogin needs: it flips each one on its own state, so
            // they stay in step only if they begin alike.
            _panelComps.RecordBG.SetActive(false);
            _panelComps.RecordList.SetActive(false);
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
            _world.Messenger.Add(LoginWorldMsgID.OnClickLogin     , onClickLogin);
            _world.Messenger.Add(LoginWorldMsgID.CreateRecord     , onCreateRecord);
            _world.Messenger.Add(LoginWorldMsgID.DestroyRecord    , onDestroyRecord);
            _world.Messenger.Add(LoginWorldMsgID.UIMaskOpen    , onOpenLoginUIMask);
            _world.Messenger.Add(LoginWorldMsgID.UIMaskClose    , onCloseLoginUIMask);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(LoginWorldMsgID.OnClickLogin     , onClickLogin);
            _world.Messenger.Remove(LoginWorldMsgID.CreateRecord     , onCreateRecord);
            _world.Messenger.Remove(LoginWorldMsgID.DestroyRecord    , onDestroyRecord);
            _world.Messenger.Remove(LoginWorldMsgID.UIMaskOpen    , onOpenLoginUIMask);
            _world.Messenger.Remove(LoginWorldMsgID.UIMaskClose    , onCloseLoginUIMask);
        }

        private void onCloseLoginUIMask(object obj)
        {
            _panelComps.UIMask.SetActive(false); 
        }

        private void onOpenLoginUIMask(object obj)
        {
            _panelComps.UIMask.SetActive(true);
        }

        private void onDestroyRecord(object obj)
        {
            // The whole list is rebuilt from the current Records rather than one item being
            // removed.
            var index = (int)obj;
            resetRecordList();
        }

        private void onCreateRecord(object obj)
        {
            resetRecordList();
            // Count - 1 is the record LoginPart just appended; with one saved record before the
            // click, Count is 2 and index 1 is joined.
            _world.Messenger.Broadcast(LoginWorldMsgID.JoinRecord,GameRecordDatas.RecordDatas.Records.Count - 1);
        }

        private void onClickLogin(object obj)
        {
            _panelComps.RecordList.SetActive(!_panelComps.RecordList.activeSelf);
            _panelComps.RecordBG.SetActive(!_panelComps.RecordBG.activeSelf);
            if (_panelComps.RecordList.activeSelf)
            {
                resetRecordList();
                // Order argument 9 is below the 10 used by the QQ, WeiXin and credits panels; the
                // closing toggle takes the else branch and removes it.
                _world.Messenger.Add(LoginWorldMsgID.OnBackKey, onBackKey, 9);
            }
            else
            {
                _world.Messenger.Remove(LoginWorldMsgID.OnBackKey, onBackKey);
            }
        }

        private void onBackKey(object obj)
        {
            _world.Messenger.Abort(LoginWorldMsgID.OnBackKey);
            // With the list open, this flips the list and background closed and, through the else
            // branch, removes this handler.
            onClickLogin(null);
        }

        private void resetRecordList()
        {
            var transform = _panelComps.RecordList.transform;
            // 新建的原型
            transform.GetChild(0).gameObject.SetActive(false);
            // 显示的记录
            List<GameRecordData> recordDatas = GameRecordDatas.RecordDatas.Records;
            // Calls RecordItemComp.Init once for each record, giving it that record and its index
            // 0 to Count - 1.
            TransformHelper.Foreach<RecordItemComp>(transform, recordDatas.Count, (idx, comp) => { comp.Init(recordDatas[idx], idx); });
            // Below three records, one extra item at index Count is shown in its empty create
            // state; for example, 2 records fill slots 0 and 1 and the create slot is 2, while 3
            // records add no create slot.
            if (recordDatas.Count < 3)
            {
                var recordItemComp = TransformHelper.GetOrCreateChild<RecordItemComp>(transform, recordDatas.Count);
                recordItemComp.Init(null, 0);
                recordItemComp.gameObject.SetActive(true);
            }
        }

        public void LogicUpdate()
        {
        }
    }
}
