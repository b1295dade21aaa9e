/*
 * Shows and hides the settings panel in response to the Setting_ShowPanel and Setting_HidePanel
 * messages. Showing pauses the game and the audio and takes over the back key. Hiding saves,
 * unpauses, resumes audio and releases the back key. The panel starts hidden, and OnDisable hides
 * it again, which also broadcasts the unpause.
 */
using EVLARO.Core;
using EVLARO.Play;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Worlds.GameMap;

namespace Worlds.Battle
{
    /// 设置
    public class SettingOutput : IPartOutput
    {
        private BattleWorld _world;
        private SettingComps _comps;

        public SettingOutput(BattleWorld world)
        {
            _world = world;
            _comps = GameObject.Find("SettingPanel").GetComponent<SettingComps>();
            _comps.Panel.SetActive(false);
        }

        public void Dispose()
        {
            // Releases the Addressables instance that Setting loaded, since _comps is found on
            // that object's root.
            Addressables.ReleaseInstance(_comps.gameObject);

            _comps = null;
            _world = null;
        }

        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
            onHidePanel(null);
        }

        private void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.Setting_ShowPanel, onShowPanel);
            _world.Messenger.Add(BattleWorldMsgID.Setting_HidePanel, onHidePanel);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.Setting_ShowPanel, onShowPanel);
            _world.Messenger.Remove(BattleWorldMsgID.Setting_HidePanel, onHidePanel);
        }

        private void onClickBackKey(object obj)
        {
            // Aborts the OnBackKey message, then hides the panel.
            _world.Messenger.Abort(BattleWorldMsgID.OnBackKey);
            onHidePanel(null);
        }

        private void onHidePanel(object obj)
        {
            // Removing the back-key handler here pairs with its registration in onShowPanel;
            // OnDisable calls this with null.
            _comps.Panel.gameObject.SetActive(false);

            GameRecordDatas.Save();
            _world.Messenger.Broadcast(BattleWorldMsgID.GameUnpause);

            _world.Messenger.Remove(BattleWorldMsgID.OnBackKey, onClickBackKey);
            MonoSingleton<AudioManagerSource>.I.Play();
        }

        private void onShowPanel(object obj)
        {
         
            // Does nothing unless MainPanel's Pause component is enabled. Otherwise it shows the
            // panel with the saved music and sound volumes, broadcasts GamePause, and registers
            // the back-key handler with an extra argument of 10.
            MainPanelComps _mainPanelComps = GameObject.Find("MainPanel").GetComponent<MainPanelComps>();
            if (_mainPanelComps.Pause.enabled)
            {
                _comps.Panel.gameObject.SetActive(true);

                _comps.Music.value = GameRecordDatas.RecordDatas.MusicVolume;
                _comps.Sound.value = GameRecordDatas.RecordDatas.SoundVolume;

                _world.Messenger.Broadcast(BattleWorldMsgID.GamePause);
                _world.Messenger.Add(BattleWorldMsgID.OnBackKey, onClickBackKey, 10);

                MonoSingleton<AudioManagerSource>.I.Pause();
            }
        }

        public void LogicUpdate()
        {
        }
    }
}
