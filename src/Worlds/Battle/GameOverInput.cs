/*
 * Connects the game-over panel's buttons to battle-world actions. The constructor caches the
 * GameOverComps on the scene object named GameOverPanel, so that object must exist when this is
 * built. OnEnable and OnDisable add and remove the same handlers, which keeps the listeners
 * balanced. All four win variants share one quit handler and one restart handler, while the lose
 * buttons have their own pair that does the same work. Quitting unpauses, destroys the battle
 * world and opens the game map at the same record index.
 */
using EVLARO;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.UI;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class GameOverInput : IPartInput
    {
        private BattleWorld _world;
        private GameOverComps _comps;
        public GameOverInput(BattleWorld world)
        {
            _world = world;
            // GameObject.Find returns only active objects, so the panel root must be active when
            // this constructor runs.
            _comps = GameObject.Find("GameOverPanel").GetComponent<GameOverComps>();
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
            // Each win variant's quit and restart buttons go to the same two handlers, so a change
            // to win behaviour reaches every mode at once.
            _comps.Def_Win_Quit.onClick.AddListener(onClickWinQuit);
            _comps.Def_Win_Restart.onClick.AddListener(onClickWinRestart);
            _comps.Hero_Win_Quit.onClick.AddListener(onClickWinQuit);
            _comps.Hero_Win_Restart.onClick.AddListener(onClickWinRestart);
            _comps.Steel_Win_Quit.onClick.AddListener(onClickWinQuit);
            _comps.Steel_Win_Restart.onClick.AddListener(onClickWinRestart);
            _comps.NightRaid_Win_Quit.onClick.AddListener(onClickWinQuit);
            _comps.NightRaid_Win_Restart.onClick.AddListener(onClickWinRestart);
            _comps.Lose_Quit.onClick.AddListener(onClickLoseQuit);
            _comps.Lose_Restart.onClick.AddListener(onClickLoseRestart);
        }

        private void removeListener()
        {
            // Removes the same delegates added above; method-group delegates with the same target
            // and method compare equal, so RemoveListener matches them.
            _comps.Def_Win_Quit.onClick.RemoveListener(onClickWinQuit);
            _comps.Def_Win_Restart.onClick.RemoveListener(onClickWinRestart);
            _comps.Hero_Win_Quit.onClick.RemoveListener(onClickWinQuit);
            _comps.Hero_Win_Restart.onClick.RemoveListener(onClickWinRestart);
            _comps.Steel_Win_Quit.onClick.RemoveListener(onClickWinQuit);
            _comps.Steel_Win_Restart.onClick.RemoveListener(onClickWinRestart);
            _comps.NightRaid_Win_Quit.onClick.RemoveListener(onClickWinQuit);
            _comps.NightRaid_Win_Restart.onClick.RemoveListener(onClickWinRestart);
            _comps.Lose_Quit.onClick.RemoveListener(onClickLoseQuit);
            _comps.Lose_Restart.onClick.RemoveListener(onClickLoseRestart);
        }

        private void onClickLoseRestart()
        {
            _world.Restart();
        }

        private void onClickLoseQuit()
        {
            // Unpause is broadcast while the world still exists, which undoes the pause
            // GameOverOutput broadcasts when the panel opens.
            _world.Messenger.Broadcast(BattleWorldMsgID.GameUnpause);
            // The record index is read before Destroy so the new map world can be created with it
            // after this world is gone.
            int dataIndex = _world.RecordDataIndex;
            _world.Destroy();
            new GameMapWorld().Create(dataIndex);
            MonoSingleton<AudioManagerSource>.I.PlayAsync("BGM_00_01");
        }

        private void onClickWinRestart()
        {
            _world.Restart();
        }

        private void onClickWinQuit()
        {
            _world.Messenger.Broadcast(BattleWorldMsgID.GameUnpause);
            int dataIndex = _world.RecordDataIndex;
            _world.Destroy();
            new GameMapWorld().Create(dataIndex);
            MonoSingleton<AudioManagerSource>.I.PlayAsync("BGM_00_01");
        }

        /// <summary>
        /// Nothing happens per frame; this part reacts only to the button callbacks.
        /// </summary>
        public void LogicUpdate()
        {
            
        }
    }
}
