/*
 * Opens and closes the version panel on Version_ShowPanel and Version_HidePanel, activating or
 * deactivating the panel root and broadcasting UIMaskOpen or UIMaskClose to match. While the panel
 * is open it holds a back-key handler. That handler calls Abort on OnBackKey and then broadcasts
 * Version_HidePanel, so closing goes through the same message as the Finish button.
 */
using UnityEngine;
using EVLARO.Play;


namespace Worlds.Login
{
    public class VersionPartOutput : IPartOutput
    {
        private LoginWorld _world;

        private VersionPanelComps _comps;
        public VersionPartOutput(LoginWorld world)
        {
            _world = world;
            _comps = GameObject.Find("VersionPartPanel").GetComponent<VersionPanelComps>();
        }

        public void Dispose()
        {
            _world = null;
        }

        #region 对象池

        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }
        #endregion

        private void addListener()
        {
            _world.Messenger.Add(LoginWorldMsgID.Version_ShowPanel, onShowPanel);
            _world.Messenger.Add(LoginWorldMsgID.Version_HidePanel, onClosePanel);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(LoginWorldMsgID.Version_ShowPanel,onShowPanel);
            _world.Messenger.Remove(LoginWorldMsgID.Version_HidePanel,onClosePanel);
        }

        private void onShowPanel(object obj)
        {
            _comps.Panel.SetActive(true);
            _world.Messenger.Add(LoginWorldMsgID.OnBackKey, onBackKey, 10);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskOpen, null);
        }

        private void onClosePanel(object obj)
        {
            _comps.Panel.SetActive(false);
            // Removing the handler here means the back key is handled only while the panel is
            // visible.
            _world.Messenger.Remove(LoginWorldMsgID.OnBackKey, onBackKey);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskClose,null);
        }

        private void onBackKey(object obj)
        {
            _world.Messenger.Abort(LoginWorldMsgID.OnBackKey);
            _world.Messenger.Broadcast(LoginWorldMsgID.Version_HidePanel, null);
        }

        public void LogicUpdate()
        {
        }
    }

}
