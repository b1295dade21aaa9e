/*
 * Shows and hides the settings panel in response to world messages. Opening fills the difficulty
 * label and the music and sound sliders from the saved records, then registers a back-key handler.
 * Closing, whether through Close, the back key or a switch to the difficulty panel, hides the
 * panel, drops that handler, saves the records and broadcasts MainUIMaskClose. The language
 * dropdown is filled once, the first time the panel is found.
 */
using EVLARO.Core;
using EVLARO.Play;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class SettingOutput : IPartOutput
    {
        private GameMapWorld _world;
        private SettingPanelComps _comps;

        public SettingOutput(GameMapWorld world)
        {
            _world = world;
        }
        public void Dispose()
        {
            _world = null;
        }
        public void OnEnable()
        {
            if (_comps == null)
            {
                _comps = GameObject.Find("SettingPanel").GetComponent<SettingPanelComps>();
                // Done only on the first lookup, so re-enabling doesn't rebuild or duplicate the
                // options.
                initLanguageComp();
            }
            _comps.gameObject.SetActive(false);

            addListener();
        }
        public void OnDisable()
        {
            removeListener();
        }
        private void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.OpenSettingPanel, onOpenSettingPanel, 0);
            _world.Messenger.Add(GameMapWorldMsgID.CloseSettingPanel, onCloseSettingPanel, 0);
            // Opening the difficulty panel closes settings through the same path as the Close
            // button.
            _world.Messenger.Add(GameMapWorldMsgID.OpenDifficultyPanel, onCloseSettingPanel, 0);
        }
        private void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.OpenSettingPanel, onOpenSettingPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.CloseSettingPanel, onCloseSettingPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.OpenDifficultyPanel, onCloseSettingPanel);
        }
        private void onCloseSettingPanel(object obj)
        {
            _comps.PanelEffect.Hide();

            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, onBackKey);

            // Records are saved on every close path.
            GameRecordDatas.Save();
            _world.Messenger.Broadcast(GameMapWorldMsgID.MainUIMaskClose);
        }
        private void onOpenSettingPanel(object obj)
        {
            _comps.PanelEffect.Show();
            // Difficulty comes from the record selected by the world's RecordDataIndex.
            var level = GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex].Difficulty;
            _comps.DuffiucltyText.GetComponent<MultiLanguageComp>().SetTextId(GameRecordData.GetDiffiucltyTextId(level));
            _comps.Music.value = GameRecordDatas.RecordDatas.MusicVolume;
            _comps.Sound.value = GameRecordDatas.RecordDatas.SoundVolume;

            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, onBackKey, 10);
        }
        private void onBackKey(object obj)
        {
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            onCloseSettingPanel(null);
        }

        public void LogicUpdate()
        {
        }

        private void initLanguageComp()
        {
            _comps.Language.ClearOptions();
            var names = MultiLanguage.GetLanguageNames();
            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
            // Starts at 1, so names[0] is never offered and option k shows names[k + 1].
            for (int i = 1; i < names.Count; i++)
            {
                Dropdown.OptionData option = new Dropdown.OptionData();
                option.text = names[i];
                options.Add(option);
            }
            _comps.Language.AddOptions(options);
            _comps.Language.value = MultiLanguage.LanguageIndex;
        }
    }
}
