/*
 * Tracks which battle scene config the game mode panel has selected and starts the battle.
 * GameModeSelect_OpenPanel picks the default-mode config for a scene order,
 * GameModeSelect_SwitchMode swaps to the config with the same order in another mode, and
 * GameModeSelect_Join destroys this world and creates a BattleWorld with that config. The input
 * and output helpers are built in the constructor and are enabled and disabled together with the
 * part.
 */
using EVLARO.Core;
using EVLARO.Play;
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Worlds.Battle;

namespace Worlds.GameMap
{
    /// <summary>
    /// 游戏模式
    /// </summary>
    public class GameModeSelectPart : Part<GameMapWorld>
    {
        private GameModeSelectPartInput _partInput;
        private GameModeSelectPartOutput _partOutput;

        /// <summary>
        /// 场景配置
        /// </summary>
        public BattleSceneConfig CurrentSceneConfig { get; private set; }

        public GameModeSelectPart(WorldBase worldBase) : base(worldBase)
        {
            _partInput = new GameModeSelectPartInput(_world);
            _partOutput = new GameModeSelectPartOutput(_world);
        }

        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            _partInput?.OnEnable();
            _partOutput?.OnEnable();
            addListener();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            _partInput.OnDisable();
            _partOutput.OnDisable();
            removeListener();
        }

        private void addListener()
        {
            // Each handler is added with order 10, and removeListener must remove the same three
            // delegates.
            _world.Messenger.Add(GameMapWorldMsgID.GameModeSelect_SwitchMode, onSwitchMode, 10);
            _world.Messenger.Add(GameMapWorldMsgID.GameModeSelect_Join, onGameModeSelect_Join, 10);
            _world.Messenger.Add(GameMapWorldMsgID.GameModeSelect_OpenPanel, onOpenPanel, 10);

        }

        private void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.GameModeSelect_SwitchMode, onSwitchMode);
            _world.Messenger.Remove(GameMapWorldMsgID.GameModeSelect_OpenPanel, onOpenPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.GameModeSelect_Join, onGameModeSelect_Join);
        }

        private void onGameModeSelect_Join(object obj)
        {
            var config = CurrentSceneConfig;

            // The record index is read before the world is destroyed and passed to the battle
            // world along with the current hero and false.
            var index = _world.RecordDataIndex;
            _world.Destroy();
            new BattleWorld().Create(config,_world.MapData.CurrentHero, index,false);
        }

        private void onOpenPanel(object obj)
        {
            // The payload must be a boxed int scene order.
            var order = (int)obj;

            // 关卡配置
            var sceneConfig = Array.Find(GlobalConfig.BattleSceneConfigs,
                c => c.SceneOrder == order && c.SceneMode == SceneMode.Default);
            CurrentSceneConfig = sceneConfig;

        }

        private void onSwitchMode(object obj)
        {
            var mode = (SceneMode)(obj);
            // Needs a config from OpenPanel first, because the search keeps that config's
            // SceneOrder. When no config matches, CurrentSceneConfig becomes null and an error is
            // logged.
            CurrentSceneConfig = Array.Find(GlobalConfig.BattleSceneConfigs,
                c => c.SceneOrder == CurrentSceneConfig.SceneOrder  && c.SceneMode == mode);
            if (CurrentSceneConfig == null)
            {
                Debug.LogError($"找不到{mode}模式关卡配置");
            }
        }
        public async Task<GameObject> Proload()
        {
            // Unity names an instantiated copy with a (Clone) suffix, and renaming gives the panel
            // its plain name. Awaiting the completed task again returns the same instance.
            var taskWorld = Addressables.InstantiateAsync("Worlds/GameMap/ScorePart/GameModeSelectPartPanel").Task;
            (await taskWorld).name = "GameModeSelectPartPanel";
            return await taskWorld;

        }
    }
}
