/*
 * Shows and hides the prompt box in response to LoginWorld messages, in one of two modes: an
 * archive prompt that keeps the message payload on the panel components, or an exit prompt.
 * Showing plays the panel effect, toggles the Archive and Exit children so only one is visible,
 * registers a back-key handler and broadcasts UIMaskOpen. Closing hides the effect, removes that
 * handler and broadcasts UIMaskClose. PromptBoxPartInput handles the buttons and broadcasts
 * PromptBox_HidePanel to close the prompt.
 */
using UnityEngine;
using EVLARO.Play;

namespace Worlds.Login
{
    public class PromptBoxPartOutput : IPartOutput
    {
        private LoginWorld _world;

        private PromptBoxPanelComps _comps;
        public PromptBoxPartOutput(LoginWorld world)
        {
            _world = world;
            _comps = GameObject.Find("PromptBoxPanel").GetComponent<PromptBoxPanelComps>();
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
            _world.Messenger.Add(LoginWorldMsgID.PromptBox_ShowArchivePanel, onShowArchivePanel);
            _world.Messenger.Add(LoginWorldMsgID.PromptBox_ShowExitPanel, onShowExitPanel);
            _world.Messenger.Add(LoginWorldMsgID.PromptBox_HidePanel, onClosePanel);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(LoginWorldMsgID.PromptBox_ShowArchivePanel,onShowArchivePanel);
            _world.Messenger.Remove(LoginWorldMsgID.PromptBox_ShowExitPanel,onShowExitPanel);
            _world.Messenger.Remove(LoginWorldMsgID.PromptBox_HidePanel,onClosePanel);
        }

        private void onShowArchivePanel(object obj)
        {
            // The payload is kept so the archive confirm button can later send it with
            // DestroyRecord.
            _comps.Obj=obj;
            _comps.PanelEffect.Show();
            _comps.Archive.SetActive(true);
            _comps.Exit.SetActive(false);
            // The back-key handler stays registered only between showing and onClosePanel, so the
            // back key closes the prompt only while it is open.
            _world.Messenger.Add(LoginWorldMsgID.OnBackKey, onBackKey, 10);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskOpen, null);
        }

        private void onShowExitPanel(object obj)
        {
            _comps.PanelEffect.Show();
            _comps.Archive.SetActive(false);
            _comps.Exit.SetActive(true);
            _world.Messenger.Add(LoginWorldMsgID.OnBackKey, onBackKey, 10);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskOpen, null);
        }

        private void onClosePanel(object obj)
        {
            _comps.PanelEffect.Hide();
            _world.Messenger.Remove(LoginWorldMsgID.OnBackKey, onBackKey);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskClose, null);
        }

        private void onBackKey(object obj)
        {
            // The handler calls Abort on OnBackKey and then closes directly through onClosePanel,
            // without broadcasting PromptBox_HidePanel.
            _world.Messenger.Abort(LoginWorldMsgID.OnBackKey);
            onClosePanel(null);
        }

        public void LogicUpdate()
        {
        }
    }

}
