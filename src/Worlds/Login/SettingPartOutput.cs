/*
 * Shows and hides the settings panel in response to Setting_ShowPanel and Setting_HidePanel.
 * Showing activates the panel, loads the saved music and sound volumes from GameRecordDatas into
 * the sliders and broadcasts UIMaskOpen. Hiding deactivates the panel, saves GameRecordDatas and
 * broadcasts UIMaskClose. SettingPartInput listens to the same two messages to manage the back key
 * and apply the resolution.
 */
using UnityEngine;
using EVLARO.Play;
using Worlds.GameMap;


namespace Worlds.Login
{
    public class SettingPartOutput : IPartOutput
    {
        private LoginWorld _world;

        private SettingPanelComps _comps;
        public SettingPartOutput(LoginWorld world)
        {
            _world = world;
            _comps = GameObject.Find("SettingPartPanel").GetComponent<SettingPanelComps>();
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
            _world.Messenger.Add(LoginWorldMsgID.Setting_ShowPanel, onShowPanel);
            _world.Messenger.Add(LoginWorldMsgID.Setting_HidePanel, onClosePanel);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(LoginWorldMsgID.Setting_ShowPanel, onShowPanel);
            _world.Messenger.Remove(LoginWorldMsgID.Setting_HidePanel, onClosePanel);
        }

        private void onShowPanel(object obj)
        {
            _comps.Panel.SetActive(true);
            _comps.Music.value = GameRecordDatas.RecordDatas.MusicVolume;
            _comps.Sound.value = GameRecordDatas.RecordDatas.SoundVolume;
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskOpen,null);
        }

        private void onClosePanel(object obj)
        {
            _comps.Panel.SetActive(false);
            // Save runs on every close, whether the panel was closed by the Finish button or by
            // the back key.
            GameRecordDatas.Save();
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskClose, null);
        }

        public void LogicUpdate()
        {
        }
    }

}
