/*
 * Runs the main map world. Create takes the record index as its first argument, binds MapData to
 * that saved record, loads the battle scene configs and the map scene, preloads panel prefabs one
 * after another, and then enables the panel parts. Input arrives through the app-wide update hook,
 * which turns Escape into an OnBackKey broadcast on the shared Messenger that the parts use to
 * talk to each other. Destroy unhooks the update listener and the world's back-key handler.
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
    /// 主世界
    /// </summary>
    public class GameMapWorld : WorldBase
    {
        /// <summary>
        /// Shared by every part of this world. Panels add and remove handlers on it, some with an
        /// order argument, and broadcast to each other through it.
        /// </summary>
        public IOrderedMessenger<GameMapWorldMsgID, object> Messenger = new OrderedMessenger<GameMapWorldMsgID, object>();

        /// <summary>
        /// 关卡配置
        /// </summary>
        private BattleSceneConfig[] _sceneConfigs;
        /// <summary>
        /// 获取关卡配置
        /// </summary>
        /// <param name="sceneID"></param>
        /// <param name="sceneMapID"></param>
        /// <returns></returns>
        public BattleSceneConfig this[int sceneID, int sceneMapID]
        {
            get
            {
                // Linear search that returns null when no config matches both ids.
                return Array.Find(_sceneConfigs, sc => sc.SceneID == sceneID && sc.SceneMapID == sceneMapID);
            }
        }
        /// <summary>
        /// 获取关卡配置
        /// </summary>
        /// <param name="sceneOrder"></param>
        /// <returns></returns>
        public BattleSceneConfig this[int sceneOrder]
        {
            get
            {
                // Linear search that returns null when no config has this order.
                return Array.Find(_sceneConfigs, sc => sc.SceneOrder == sceneOrder);
            }
        }

        /// <summary>
        /// 游戏本地数据
        /// </summary>
        public GameRecordData MapData;
        /// <summary>
        /// 本地数据的下标
        /// </summary>
        public int RecordDataIndex;

        /// <summary>
        /// Because the method is async void, callers get no task to await, and an exception thrown
        /// after the first await does not reach the caller.
        /// </summary>
        public override async void Create(params object[] datas)
        {
            base.Create(datas);

            SceneLoading.I.Show();
            GlobalAppEventSystem.I.UpdateListener += Update;

            // datas[0] must be a boxed int; it picks the saved record that MapData then refers to.
            RecordDataIndex = (int)datas[0];
            MapData = GameRecordDatas.RecordDatas.Records[RecordDataIndex];

            var sceneConfigsFile = await Addressables.LoadAssetAsync<TextAsset>("Worlds/Battle/BattleSceneConfigs").Task;
            _sceneConfigs = BattleSceneConfig.ToArray(sceneConfigsFile.text);

            await LoadScene("Worlds/GameMap/GameMap.unity");

            // Each preload finishes before the next starts, and all of them finish before the
            // parts are enabled below.
            await Part<Setting>().Proload();
            await Part<DiffiucltySelectPart>().Proload();
            await Part<EncyclopediaPart>().Proload();
            await Part<ScorePart>().Proload();
            await Part<GameModeSelectPart>().Proload();
            await Part<CampPart>().Proload();
            await Part<CartPart>().Proload();
            await Part<GuardPart>().Proload();
            await Part<HelpPart>().Proload();

            // 面板渲染初始化
            Part<Map>().OnEnable();                     // 默认地图
            Part<Setting>().OnEnable();                 // 设置面板
            Part<DiffiucltySelectPart>().OnEnable();    // 难度选择面板
            Part<EncyclopediaPart>().OnEnable();        // 图鉴面板
            Part<GameModeSelectPart>().OnEnable();      // 模式选择面板
            Part<HeroHallPanelPart>().OnEnable();       // 英雄面板
            Part<ScorePart>().OnEnable();               // 成就面板
            Part<MainPanelPart>().OnEnable();           // 主面板
            Part<CampPart>().OnEnable();                      // 营地
            Part<EquipmentPart>().OnEnable();                      // 装备
            Part<TalentPart>().OnEnable();                      // 天赋
            Part<CartPart>().OnEnable();                        // 运巢车
            Part<GuardPart>().OnEnable();                       // 护送中心
            Part<HelpPart>().OnEnable();                        // 帮助

            // The loading screen stays up for a further 500 ms before it hides.
            await Task.Delay(500);
            SceneLoading.I.Hide();

            // 添加返回键
      
            Messenger.Add(GameMapWorldMsgID.OnBackKey, onClickBackKey);

            // 添加新纪录标记检测
            if(MapData.Guide.NewRecord)
            {
                // The new-record flag is cleared and saved before the difficulty panel opens, so
                // the panel opens only once per flag.
                MapData.Guide.NewRecord = false;
                GameRecordDatas.Save();
                Messenger.Broadcast(GameMapWorldMsgID.OpenDifficultyPanel, null);
            }
        }

        private void Update()
        {
            checkBackKeyEvent();
        }
        /// <summary>
        /// 检测返回键
        /// </summary>
        private void checkBackKeyEvent()
        {
            // Escape is ignored while the loading screen is active.
            if (SceneLoading.I.gameObject.activeSelf)
            {
                return;
            }
            // 返回弹出系统选择面板
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Messenger.Broadcast(GameMapWorldMsgID.OnBackKey, null);
            }
        }

        /// <summary>
        /// Default response to Escape: open the settings panel.
        /// </summary>
        private void onClickBackKey(object obj)
        {
            Messenger.Broadcast(GameMapWorldMsgID.OpenSettingPanel, null);
        }
 
        /// <summary>
        /// Undoes what Create hooked up, then runs base.Destroy last.
        /// </summary>
        public override void Destroy()
        {
            GlobalAppEventSystem.I.UpdateListener -= Update;
            Messenger.Remove(GameMapWorldMsgID.OnBackKey, onClickBackKey);
            base.Destroy();
        }
    }
}
