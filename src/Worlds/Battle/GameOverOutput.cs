/*
 * Shows the end-of-battle result panel when the world's messenger sends ShowGameOverPanel. The
 * constructor hides the panel. The handler picks a lose view or a mode-specific win view from the
 * remaining HP and the scene mode, sets the star icons, reports the score and pauses the game. The
 * back-key listener is registered only once the panel is up. On the back key, the game unpauses,
 * the battle world is destroyed and play returns to the game map at the saved record index.
 */
using EVLARO;
using EVLARO.Core;
using EVLARO.Play;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class GameOverOutput : IPartOutput
    {
        private BattleWorld _world;
        private GameOverComps _comps;
        public GameOverOutput(BattleWorld world)
        {
            _world = world;
            _comps = GameObject.Find("GameOverPanel").GetComponent<GameOverComps>();
            // Hidden at construction so the panel appears only after the game-over message.
            _comps.Panel.SetActive(false);
        }

        public void Dispose()
        {
            // Releases the panel instance through Addressables; GameOverInput holds the same
            // GameOverComps, so it must not touch the panel after this runs.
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
        }

        private void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.ShowGameOverPanel, onShowGameOverPanel);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.ShowGameOverPanel, onShowGameOverPanel);
            // The back-key handler is added only in onShowGameOverPanel but is removed here as
            // well, so disabling after the panel showed leaves no listener behind.
            _world.Messenger.Remove(BattleWorldMsgID.OnBackKey, onBackKey);
        }

        private void onShowGameOverPanel(object obj)
        {
            _comps.Panel.SetActive(true);
            // The payload must be a MapSceneData; any other object makes this cast throw.
            MapSceneData data = (MapSceneData)obj;
            _comps.Lose_Panel.SetActive(false);
            _comps.Def_Win_Panel.SetActive(false);
            _comps.Hero_Win_Panel.SetActive(false);
            _comps.Stell_Win_Panel.SetActive(false);
            // HP 0 means a loss: only the lose panel shows and the star row is hidden. With HP
            // above 0, the win panel matching the scene mode turns on; for example, HP 5 in Hero
            // mode shows Hero_Win_Panel.
            _comps.Lose_Panel.SetActive(data.HP == 0);
            _comps.Stars.gameObject.SetActive(data.HP > 0);
            _comps.Def_Win_Panel.SetActive(data.HP > 0 && _world.SceneConfig.SceneMode == SceneMode.Default);
            _comps.Hero_Win_Panel.SetActive(data.HP > 0 && _world.SceneConfig.SceneMode == SceneMode.Hero);
            _comps.Stell_Win_Panel.SetActive(data.HP > 0 && _world.SceneConfig.SceneMode == SceneMode.Steel);
            _comps.NightRaid_Win_Panel.SetActive(data.HP > 0 && _world.SceneConfig.SceneMode == SceneMode.NightRaid);
            int star = GameRecordData.GetStar(GlobalConfig.BattleSceneConfigs, data);
            
            // In Default mode the star count decides how many icons show; for example, star 2
            // turns on children 0 and 1 and leaves child 2 off.
            if (_world.SceneConfig.SceneMode == SceneMode.Default)
            {
                _comps.Stars.GetChild(0).gameObject.SetActive(false);
                _comps.Stars.GetChild(1).gameObject.SetActive(false);
                _comps.Stars.GetChild(2).gameObject.SetActive(false);
                _comps.Stars.GetChild(0).gameObject.SetActive(star > 0);
                _comps.Stars.GetChild(1).gameObject.SetActive(star > 1);
                _comps.Stars.GetChild(2).gameObject.SetActive(star > 2);
            }
            else
            {
                // Other modes show only the middle star, and only on a win.
                _comps.Stars.GetChild(0).gameObject.SetActive(false);
                _comps.Stars.GetChild(1).gameObject.SetActive(data.HP > 0);
                _comps.Stars.GetChild(2).gameObject.SetActive(false);
            }
            
            
            // The back key is handled only once the panel is shown; the third argument, 10, is
            // passed to the messenger as given.
            _world.Messenger.Add(BattleWorldMsgID.OnBackKey, onBackKey, 10);
            // Passes 1 and the computed star count to the score part before the pause is
            // broadcast.
            _world.Part<ScorePart>().GameOverScore(1, star);
            _world.Messenger.Broadcast(BattleWorldMsgID.GamePause);
        }
        private void onBackKey(object obj)
        {
            // Abort is called on OnBackKey first, then the same unpause, destroy and return-to-map
            // sequence as the quit buttons in GameOverInput runs.
            _world.Messenger.Abort(BattleWorldMsgID.OnBackKey);
            _world.Messenger.Broadcast(BattleWorldMsgID.GameUnpause);
            int dataIndex = _world.RecordDataIndex;
            _world.Destroy();
            new GameMapWorld().Create(dataIndex);
            MonoSingleton<AudioManagerSource>.I.PlayAsync("BGM_00_01");
        }
        public void LogicUpdate()
        {
           
        }
    }
}
