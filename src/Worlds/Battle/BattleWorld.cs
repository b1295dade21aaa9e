/*
 * Builds and runs one battle. Create loads the shared global config the first time, reads four
 * positional arguments, shows the loading screen, then loads the scene and preloads and enables
 * the parts in a fixed order while the world stays paused. When the loading screen reports
 * completion, loadingComplete hooks Update into the app's update loop and, depending on restart
 * and scene settings, broadcasts GameReadyComplete, whose handler unpauses. Update advances
 * WorldTime and runs logic only while GamePause is false. The Messenger is the channel that parts
 * and this world use to talk to each other.
 */
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using EVLARO.Play;
using UnityEngine;
using EVLARO.Core;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class BattleWorld : WorldBase
    {
        public BattleSceneConfig SceneConfig { get; set; }
        /// <summary>
        /// Static, so it is loaded once and reused by every later BattleWorld, including the one
        /// Restart creates.
        /// </summary>
        public static Dictionary<BattleGlobalConfigKeys, Worlds.Battle.BattleGlobalConfig> GlobalConfig;
        public TerrainComps Terrain { get; set; }
        /// <summary>
        /// Grows only in worldUpdate, so it stands still while paused; popups and other timers
        /// measure against it.
        /// </summary>
        public float WorldTime { get; private set; }
        public float WorldDeltaTime { get; private set; }
        public string MainHero;
        public int RecordDataIndex;
        public BattleTalentConfig BattleTalentConfig;
        //是否是重启游戏
        public bool IsRestart { get; set; }
        public List<SkillNames>SkillLock;
        public bool GameOver;

        public SkillNames HeroPlayerSKill { get; private set; }

        /// <summary>
        /// Being async void, the caller gets control back at the first await and cannot wait for or
        /// catch the rest of the setup.
        /// </summary>
        public override async void Create(params object[] datas)
        {
            base.Create(datas);
            //全局配置
            if (GlobalConfig == null)
            {          
                AsyncOperationHandle<TextAsset> task = Addressables.LoadAssetAsync<TextAsset>("Worlds/Battle/BattleGlobalConfig");
                await task.Task;
                GlobalConfig = Worlds.Battle.BattleGlobalConfig.ToDict(task.Result.text);
            }
            // With no arguments only the global config is loaded: no listeners, loading screen or
            // scene.
            if (datas.Length == 0)
                return;
            //场景配置数据
            SceneConfig = datas[0] as BattleSceneConfig;
            MainHero = datas[1].ToString();
            RecordDataIndex = (int)datas[2];
            IsRestart = (bool)datas[3];
            //加载此关配置技巧
            SkillLock = SceneConfig.SkillLock == null ? new List<SkillNames>() : new List<SkillNames>(SceneConfig.SkillLock);
            addListener();

            MonoSingleton<SceneLoading>.I.Show(SceneConfig.LoadingId);
            // loadingComplete removes itself from OnComplete, so it runs once per battle.
            MonoSingleton<SceneLoading>.I.OnComplete += loadingComplete;
            // Resets the static creation counters at the start of every battle, restarts included,
            // so IDs begin from the same values each time.
            SoldierBase.SoldierCreateID = 0;
            TowerBase.TowerCreateIndex = 100000000;

            BattleTalentConfig = new BattleTalentConfig(GameRecordDatas.RecordDatas.Records[RecordDataIndex].TalentTree, SceneConfig.SupportSkillLevel, global::GlobalConfig.TalentConfigs, GameRecordDatas.RecordDatas.Records[RecordDataIndex].Equipment, global::GlobalConfig.WaresConfigs);

            // The hero skill is set only when a hero is named, heroes are not disabled and that
            // hero's record has a nonzero TalentTree[4]. Find's result is indexed directly, so the
            // record must contain MainHero. Otherwise HeroPlayerSKill keeps its default.
            if (!string.IsNullOrEmpty(MainHero) && (!SceneConfig.DisableHero && GameRecordDatas.RecordDatas.Records[RecordDataIndex].HeroRecords.Find(hr => hr.SoldierType == MainHero).TalentTree[4] != 0))
            {
                  HeroPlayerSKill = global::GlobalConfig.GetHeroTalentConfig(MainHero, 5, 1).Skill;
            }     
                
            //加载场景
            await LoadScene($"Worlds/Battle/Scenes/{SceneConfig.SceneMapID}.unity");
            //初始化兵种
            Terrain = GameObject.Find("Canvas/terrain").GetComponent<TerrainComps>();
            BattleTalentConfig.InitLandmine(Terrain);
            this.Part<DataManager>().ShortPreloadPrefab();
            await this.Part<SpineAnimPart>().Preload();
            await this.Part<DataManager>().PreloadSkillPrefabs();
            await this.Part<SoldierBuilderManager>().Preload();
            this.Part<SoldierBuilderManager>().OnEnable();
            // A negative SceneOrder starts manual soldier building. OpenManualSoldierBuild is
            // async void and is not awaited, so its preload runs alongside the rest of this setup.
            if (SceneConfig.SceneOrder < 0)
            {
                OpenManualSoldierBuild();
            }
            this.Part<PlayerSkillPart>().OnEnable();
                
            await this.Part<MainPanel>().Preload();
            await this.Part<NewTipPart>().Preload();
            await this.Part<StoryModePart>().Preload();
            this.Part<StoryModePart>().OnEnable();
            await this.Part<HPShow>().Preload();
            this.Part<HPShow>().OnEnable();
            //创建主角
            if ((!SceneConfig.DisableHero) && this.Part<StoryModePart>().CanInitHero)
                this.Part<Hero>().OnEnable();
            //创建情景塔
            this.Part<TowerManage>().InitTowers();
            //预加载建造操作图片
            await this.Part<DataManager>().PreloadBuildOperateSprite();

            await this.Part<SoldierInfoPart>().Preload();
            // AttackCharPart must finish Preload before OnEnable below, since its output half
            // finds the panel by name and reads the configs built here.
            await this.Part<AttackCharPart>().Preload();
            await this.Part<ScorePart>().Preload();
            await this.Part<BuildOperate>().Preload();
            this.Part<AttackCharPart>().OnEnable();

            this.Part<SoldierInfoPart>().OnEnable();
            this.Part<DataManager>().OnEnable();
            this.Part<BuildOperate>().OnEnable();
            this.Part<TowerManage>().OnEnable();
                
            this.Part<TowerManage>().InitCart();
            this.Part<NewTipPart>().OnEnable();
            this.Part<PositionOperate>().OnEnable();
            this.Part<MainPanel>().OnEnable();
            this.Part<Setting>().OnEnable();
            this.Part<GameOver>().OnEnable();
            this.Part<SpineAnimPart>().OnEnable();
            this.Part<OrbitPart>().OnEnable();
            this.Part<ScorePart>().OnEnable();
            this.Part<TriggerPart>().OnEnable();

            if (SceneConfig.SceneMode == SceneMode.NightRaid)
                this.Part<NightRaidPart>().OnEnable();

            // BossBloodStrip creates its input and output halves in Preload, so Preload comes
            // first.
            await this.Part<BossBloodStrip>().Preload();
            this.Part<BossBloodStrip>().OnEnable();

            if (SceneConfig.SceneID == 190101001)
                this.Part<BossRaidANBSPart>().OnEnable();

            // Keeps the world paused after setup; it resumes only when GameReadyComplete reaches
            // onGameReadyComplete.
            StopWorldUpdate(null);
            //关闭加载资源界面
            MonoSingleton<SceneLoading>.I.Hide();
            //预加载本结卡片资源
            CoroutineHelper.Start(this.Part<DataManager>().PreloadPrefab());
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_War_19");
            MonoSingleton<AudioManagerSource>.I.PlaySceneAudio(SceneConfig.SceneMapID);
        }
        //加载完成
        private void loadingComplete()
        {
            Debug.Log("SceneLoading 结束");
            MonoSingleton<SceneLoading>.I.OnComplete -= loadingComplete;
            // Update is hooked only here, so the world receives no frames until the loading screen
            // finishes.
            MonoSingleton<GlobalAppEventSystem>.I.UpdateListener += Update;
            //直接开始
            if (IsRestart)
            {
                Debug.Log($"重启 无Tip:{string.IsNullOrEmpty(SceneConfig.NewTowerTip)}");
                if (string.IsNullOrEmpty(SceneConfig.NewTowerTip))
                {
                    Messenger.Broadcast(BattleWorldMsgID.GameReadyComplete);
                }
            }
            else
            {
                Debug.Log($"非重启 无Tip:{string.IsNullOrEmpty(SceneConfig.NewTowerTip) && string.IsNullOrEmpty(SceneConfig.Cartoon)}");
                if (string.IsNullOrEmpty(SceneConfig.NewTowerTip)&&string.IsNullOrEmpty(SceneConfig.Cartoon) && SceneConfig.SceneMode!= SceneMode.NightRaid)
                {
                    Messenger.Broadcast(BattleWorldMsgID.GameReadyComplete);
                }
                else if(SceneConfig.SceneMode == SceneMode.NightRaid)
                {
                    if(!GameRecordDatas.RecordDatas.Records[RecordDataIndex].GuideNight)
                        Messenger.Broadcast(BattleWorldMsgID.GameReadyComplete);
                }
            }
        }
        public override void Destroy()
        {
            // Undoes both hooks made during setup, so a destroyed world stops receiving messages
            // and frames.
            removeListener();
            MonoSingleton<GlobalAppEventSystem>.I.UpdateListener -= Update;
            base.Destroy();
        }

        public void Update()
        {
            // While paused, WorldDeltaTime is forced to 0 and WorldTime does not change. The
            // back-key check below still runs, so Escape works during a pause.
            if (!GamePause)
            {
                worldUpdate();
            }
            else
            {
                WorldDeltaTime = 0;
            }

            checkBackKeyEvent();
        }

        /// <summary>
        /// One messenger per world instance; every part of this battle subscribes and broadcasts
        /// through it.
        /// </summary>
        public IOrderedMessenger<BattleWorldMsgID, object> Messenger = new OrderedMessenger<BattleWorldMsgID, object>();

        public void addListener()
        {
            Messenger.Add(BattleWorldMsgID.GamePause, StopWorldUpdate);
            Messenger.Add(BattleWorldMsgID.GameUnpause, StartWorldUpdate);
            Messenger.Add(BattleWorldMsgID.OnBackKey, onClickBackKey);
            Messenger.Add(BattleWorldMsgID.GameReadyComplete, onGameReadyComplete);
            // These two handlers pass an order value of 10 to the ordered messenger; the other
            // subscriptions pass none.
            Messenger.Add(BattleWorldMsgID.StoryMode_UnlockSkill, onStoryMode_UnlockSkill, 10);
            Messenger.Add(BattleWorldMsgID.StoryMode_LockSkill, onStoryMode_LockSkill, 10);
        }

        private void removeListener()
        {
            Messenger.Remove(BattleWorldMsgID.GamePause, StopWorldUpdate);
            Messenger.Remove(BattleWorldMsgID.GameUnpause, StartWorldUpdate);
            Messenger.Remove(BattleWorldMsgID.OnBackKey, onClickBackKey);
            Messenger.Remove(BattleWorldMsgID.GameReadyComplete, onGameReadyComplete);
            Messenger.Remove(BattleWorldMsgID.StoryMode_UnlockSkill, onStoryMode_UnlockSkill);
            Messenger.Remove(BattleWorldMsgID.StoryMode_LockSkill, onStoryMode_LockSkill);
        }
        //锁定技能
        private void onStoryMode_LockSkill(object obj)
        {
            var skillName = (SkillNames)obj;
            // The check keeps each skill in the list at most once, so a single unlock fully
            // removes it. List.Remove returns false without throwing when the skill is not locked.
            if (!SkillLock.Contains(skillName))
            {
                SkillLock.Add(skillName);
            }
        }
        //解除锁定
        private void onStoryMode_UnlockSkill(object obj)
        {
            var skillName = (SkillNames)obj;
            SkillLock.Remove(skillName);
        }
        private void onGameReadyComplete(object obj)
        {
            Debug.LogWarning("GameReadyComplete:游戏准备完成");
            StartWorldUpdate(null);
        }
        private void onClickEscape(object obj)
        {
            Messenger.Broadcast(BattleWorldMsgID.Setting_ShowPanel);
        }

        //开始世界Update
        public void StartWorldUpdate(object obj)
        {
            Debug.LogWarning("取消暂停");
            GamePause = false;
            // Setting timeScale also stops or resumes Unity's scaled time, so Time.deltaTime and
            // Time.time freeze together with GamePause.
            Time.timeScale = 1;
        }
        //停止战斗
        public void StopWorldUpdate(object obj)
        {
            Debug.LogWarning("暂停");
            GamePause = true;
            Time.timeScale = 0;
        }


        /// <summary>
        /// Starts true, so a new world does no logic updates until something unpauses it.
        /// </summary>
        public bool GamePause = true;
        private void worldUpdate()
        {
            // WorldTime is advanced after logicUpdate, so logic sees the previous total. With
            // WorldTime 2.0 and delta 0.016, logic runs at 2.0 and WorldTime then becomes 2.016.
            WorldDeltaTime = Time.deltaTime;
            logicUpdate();
            WorldTime += WorldDeltaTime;
        }

        /// <summary>
        /// Tears this world down, then builds a new one from the same scene config, hero and record
        /// index with the restart flag set. The static GlobalConfig survives and is not reloaded.
        /// </summary>
        public override void Restart()
        {
            Destroy();
            new BattleWorld().Create(new object[]{SceneConfig, MainHero, RecordDataIndex, true});
        }

        private void checkBackKeyEvent()
        {
            // Escape is ignored while the loading screen is active.
            if (MonoSingleton<SceneLoading>.I.gameObject.activeSelf)
                return;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Messenger.Broadcast(BattleWorldMsgID.OnBackKey);
            }
                
        }

        private void onClickBackKey(object obj)
        {
            Messenger.Broadcast(BattleWorldMsgID.Setting_ShowPanel);
        }

        /// <summary>
        /// async void: the part is enabled only after its preload finishes, but callers do not wait
        /// for it.
        /// </summary>
        public async void OpenManualSoldierBuild()
        {
            await this.Part<ManualSoldierBuildPart>().Preload();
            this.Part<ManualSoldierBuildPart>().OnEnable();
        }
    }
}
