/*
 * Turns settings panel UI events into actions. Difficulty and Close broadcast messages that
 * SettingOutput handles, the language dropdown applies the selected index, and Quit tears down
 * this world for the login world. Listeners are added on enable and removed on disable.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;

namespace Worlds.GameMap
{
    public class SettingInput : IPartInput
    {
        private GameMapWorld _world;
        private SettingPanelComps _comps;

        public SettingInput(GameMapWorld world)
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
            }
            addListener();
        }
        public void OnDisable()
        {
            removeListener();
        }
        private void addListener()
        {
            _comps.Quit.onClick.AddListener(onClickQuit);
            _comps.Difficulty.onClick.AddListener(onClickDifficulty);
            _comps.Close.onClick.AddListener(onClickClose);
            _comps.Language.onValueChanged.AddListener(onLanguageChanged);
        }
        private void removeListener()
        {
            _comps.Quit.onClick.RemoveListener(onClickQuit);
            _comps.Difficulty.onClick.RemoveListener(onClickDifficulty);
            _comps.Close.onClick.RemoveListener(onClickClose);
            _comps.Language.onValueChanged.RemoveListener(onLanguageChanged);
        }

        /// <summary>
        /// SettingOutput also handles OpenDifficultyPanel by closing the settings panel, so the two
        /// panels aren't open together.
        /// </summary>
        private void onClickDifficulty()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.OpenDifficultyPanel);
        }
        private void onClickClose()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.CloseSettingPanel);
        }
        private void onClickQuit()
        {
            // The map world is destroyed and the login world created before the records are saved.
            _world.Destroy();
            new Login.LoginWorld().Create();
            GameRecordDatas.Save();
        }

        public void LogicUpdate()
        {
        }

        private void onLanguageChanged(int arg0)
        {
            MultiLanguage.SetLanguage(arg0);
        }
    }
}
