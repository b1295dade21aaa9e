/*
 * Wires the settings panel buttons to battle actions. Back and Close both ask for the panel to
 * hide, Restart restarts the world, and Quit leaves for the map world. Listeners are added on
 * enable and removed on disable, so OnDisable must run while _comps is still set.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using Worlds.GameMap;

namespace Worlds.Battle
{
    /// 设置
    public class SettingInput : IPartInput
    {
        private BattleWorld _world;
        private SettingComps _comps;

        public SettingInput(BattleWorld world)
        {
            _world = world;
            _comps = GameObject.Find("SettingPanel").GetComponent<SettingComps>();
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
            _comps.Back.onClick.AddListener(onClickBack);
            _comps.Close.onClick.AddListener(onClickBack);
            _comps.Quit.onClick.AddListener(onClickQuitGame);
            _comps.Restart.onClick.AddListener(onClickRestartGame);
        }

        private void removeListener()
        {
            _comps.Back.onClick.RemoveListener(onClickBack);
            _comps.Close.onClick.RemoveListener(onClickBack);
            _comps.Quit.onClick.RemoveListener(onClickQuitGame);
            _comps.Restart.onClick.RemoveListener(onClickRestartGame);
        }

        private void onClickRestartGame()
        {
            // Saves after the restart and stops any looping sound.
            _world.Restart();
            GameRecordDatas.Save();
            MonoSingleton<AudioManagerSource>.I.StopLoopSound();
        }

        private void onClickQuitGame()
        {
            // Broadcasts the unpause before the world is torn down. The record index is read
            // before Destroy, so the new GameMapWorld opens the same save slot; the save and the
            // switch of music follow.
            _world.Messenger.Broadcast(BattleWorldMsgID.GameUnpause);

            int _index = _world.RecordDataIndex;

            _world.Destroy();

            GameMapWorld _gameMap = new GameMapWorld();
            _gameMap.Create(_index);

            GameRecordDatas.Save();
            MonoSingleton<AudioManagerSource>.I.StopLoopSound();
            MonoSingleton<AudioManagerSource>.I.PlayAsync("BGM_00_01");
        }

        private void onClickBack()
        {
            // The hide itself is done by SettingOutput when it receives Setting_HidePanel.
            _world.Messenger.Broadcast(BattleWorldMsgID.Setting_HidePanel);
        }

        private void onClickGamePause(object obj)
        {
        }

        private void onClickBackKey(object obj)
        {
            onClickBack();
        }

        public void LogicUpdate()
        {
        }
    }
}
