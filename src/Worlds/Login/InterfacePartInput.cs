/*
 * Drives the QQ and WeiXin panel inside InterfacePartPanel from messenger messages. A show message
 * hides the other sub-panel and reveals the shared Panel, and a hide message closes it. The close
 * buttons never touch the UI directly; they only broadcast the matching hide message. While either
 * sub-panel is open, an OnBackKey handler stays registered, and both hide handlers remove it
 * again. The constructor needs the scene already loaded and hides everything at once, while
 * listeners exist only between OnEnable and OnDisable.
 */
using System;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.Events;

namespace Worlds.Login
{
    public class InterfacePartInput : IPartInput, IDisposable, IEnabled, ILogicUpdate
    {
        private LoginWorld _world;
        private InterfacePanelComps _comps;
        public InterfacePartInput(LoginWorld world)
        {
            _world = world;
            // GameObject.Find skips inactive objects and returns null for them, so this needs the
            // login scene loaded and InterfacePartPanel active at construction.
            _comps = GameObject.Find("InterfacePartPanel").GetComponent<InterfacePanelComps>();
            Init();
        }
        private void Init()
        {
            _comps.Panel.SetActive(false);
            // These run before addListener, so their hide broadcasts reach only handlers other
            // parts already registered, not this object's own hide handlers; each also broadcasts
            // UIMaskClose.
            onClickQQClose();
            onClickWXClose();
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
            _comps.QQClose.onClick.AddListener(onClickQQClose);
            _comps.WxClose.onClick.AddListener(onClickWXClose);
            _world.Messenger.Add(LoginWorldMsgID.WeiXin_ShowPanel, onShowWXPanel);
            _world.Messenger.Add(LoginWorldMsgID.WeiXin_HidePanel, onCloseWXPanel);
            _world.Messenger.Add(LoginWorldMsgID.QQ_ShowPanel, onShowQQPanel);
            _world.Messenger.Add(LoginWorldMsgID.QQ_HidePanel, onCloseQQPanel);

        }


        private void onShowQQPanel(object obj)
        {
            _comps.WeiXinGO.SetActive(false);
            _comps.Panel.SetActive(true);
            _comps.QQGO.SetActive(true);
            // Order argument 10 matches the credits panel and sits above the record list's 9; both
            // hide handlers carry the matching Remove.
            _world.Messenger.Add(LoginWorldMsgID.OnBackKey, onBackKey, 10);
            // The QQ button in LoginPartInput also broadcasts UIMaskOpen, so one click sets the
            // mask active twice, which changes nothing further.
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskOpen,null);
        }

        private void onCloseQQPanel(object obj)
        {
            _comps.Panel.SetActive(false);
            _comps.QQGO.SetActive(false);
            _world.Messenger.Remove(LoginWorldMsgID.OnBackKey, onBackKey);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskClose,null);
        }

        private void onShowWXPanel(object obj)
        {
            _comps.QQGO.SetActive(false);
            _comps.Panel.SetActive(true);
            _comps.WeiXinGO.SetActive(true);
            _world.Messenger.Add(LoginWorldMsgID.OnBackKey, onBackKey, 10);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskOpen,null);
        }

        private void onCloseWXPanel(object obj)
        {
            _comps.Panel.SetActive(false);
            _comps.WeiXinGO.SetActive(false);
            _world.Messenger.Remove(LoginWorldMsgID.OnBackKey, onBackKey);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskClose,null);
        }

        private void removeListener()
        {
            _comps.QQClose.onClick.RemoveListener(onClickQQClose);
            _comps.WxClose.onClick.RemoveListener(onClickWXClose);
            _world.Messenger.Remove(LoginWorldMsgID.WeiXin_ShowPanel, onShowWXPanel);
            _world.Messenger.Remove(LoginWorldMsgID.WeiXin_HidePanel, onCloseWXPanel);
            _world.Messenger.Remove(LoginWorldMsgID.QQ_ShowPanel, onShowQQPanel);
            _world.Messenger.Remove(LoginWorldMsgID.QQ_HidePanel, onCloseQQPanel);
        }

        /// <summary>
        /// Goes through QQ_HidePanel so the hide path is the same as a message-driven close;
        /// onCloseQQPanel broadcasts UIMaskClose as well.
        /// </summary>
        private void onClickQQClose()
        {
            _world.Messenger.Broadcast(LoginWorldMsgID.QQ_HidePanel,null);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskClose,null);
        }

        private void onClickWXClose()
        {
            _world.Messenger.Broadcast(LoginWorldMsgID.WeiXin_HidePanel,null);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskClose,null);
        }

        /// <summary>
        /// Hides both sub-panels whichever is open, through the hide messages, so the close
        /// handlers remove this back-key handler.
        /// </summary>
        private void onBackKey(object obj)
        {
            _world.Messenger.Abort(LoginWorldMsgID.OnBackKey);
            _world.Messenger.Broadcast(LoginWorldMsgID.QQ_HidePanel, null);
            _world.Messenger.Broadcast(LoginWorldMsgID.WeiXin_HidePanel, null);
        }

        public void LogicUpdate()
        {
        }
    }
}
