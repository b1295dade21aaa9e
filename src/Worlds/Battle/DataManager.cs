/*
 * Keeps the battle's shared figures (core HP, gold, soldier counts), the table of live soldiers
 * and corpses, and caches of prefabs, sprites and Spine data loaded through Addressables. Once
 * OnEnable registers the handlers, soldier create, death and corpse messages arrive through the
 * world messenger. Offensive deaths may pay bounty and trigger skill effects, and a disappearing
 * corpse raises the death count that decides the battle. A battle ends on a boss death, on HP at
 * zero, or when the death count reaches the created count after building ends; each ending saves
 * the record and shows the game-over panel after a delay. The Preload methods must finish before
 * the lookups that read their lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVLARO;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine.Unity;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using System.Threading.Tasks;
using Worlds.GameMap;

namespace Worlds.Battle
{
    /// <summary>
    /// Per-battle part; each lifecycle call (Dispose, OnEnable, OnDisable, LogicUpdate) is passed
    /// on to its Input and Output sub-parts as well.
    /// </summary>
    public class DataManager : Part<BattleWorld>
    {
        private DataManagerInput _partInput;
        private DataManagerOutput _partOutput;

        /// <summary>
        /// Fractional, so bounties and talent income can add non-whole amounts; set in the
        /// constructor and changed by GoldAddition and the YunChaoChe talent coroutine.
        /// </summary>
        public float Gold { get; private set; }
        public int HP { get; private set; }
        public int MaxHP { get; private set; }
        /// <summary>
        /// Public and written outside this class; while it is above zero, OnCorpseDisappear treats
        /// spawning as unfinished and skips both the loss and the win check.
        /// </summary>
        public int SoldierCreatingCount;
        /// <summary>
        /// Counts only Offensive soldiers, and a death is counted when the corpse disappears rather
        /// than at the moment of death; scenes with negative SceneOrder don't count deaths.
        /// </summary>
        public int SoldierDeathCount { get; private set; }
        /// <summary>
        /// Incremented on Soldier_Create for Offensive soldiers only; the win check compares it
        /// with SoldierDeathCount.
        /// </summary>
        public int SoldierCreatedCount { get; private set; }

        public SkillPrefabs SkillPrefabs { get; private set; }
        private Dictionary<string, SkillConfig> _skillConfigs = new Dictionary<string, SkillConfig>();
        public Dictionary<string, Sprite> BuildOperateSprites = new Dictionary<string, Sprite>();
        /// <summary>
        /// Live soldiers of both factions keyed by SoldierIndex: added on Soldier_Create, removed
        /// on Soldier_Death; Add throws if an index arrives while it is still present.
        /// </summary>
        public Dictionary<int, SoldierBase> Soldiers = new Dictionary<int, SoldierBase>();
        /// <summary>
        /// Filled only by OtherKill deaths and emptied by OnCorpseDisappear, keyed the same way as
        /// Soldiers.
        /// </summary>
        public Dictionary<int, SoldierBase> Corpses = new Dictionary<int, SoldierBase>();
        /// <summary>
        /// Prefab cache keyed by dotted address such as "Battle.Spine.Name", shared by
        /// PreloadPrefab, GetPrefab and GetPrefab2.
        /// </summary>
        private Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        /// <summary>
        /// Both lists stay null until their Preload method's load completes.
        /// </summary>
        private IList<Sprite> _buildOperateSprites;
        private IList<SkeletonDataAsset> _spineAnimDatas;

        public DataManager(WorldBase worldBase) : base(worldBase)
        {
            _partOutput = new DataManagerOutput(_world);
            _partInput = new DataManagerInput(_world);
            // HP starts at the scene value plus the talent bonus; the int cast drops any fraction,
            // so scene HP 20 with a bonus of 3.7 gives 23.
            HP = _world.SceneConfig.HP;
            //显示层次血量要与数据同步
            //FightTalentQuarter技能经验血量
            HP += (int)(_world.BattleTalentConfig.BattleSceneHP);
            Gold = _world.SceneConfig.Gold;
            //长安有余
            Gold += _world.BattleTalentConfig.BattleSceneGold;
            // MaxHP is fixed after the HP bonus, so the talent HP is part of the maximum that
            // gameOver saves.
            MaxHP = HP;
        }

        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }

        public override void OnEnable()
        {
            _partInput.OnEnable();
            _partOutput.OnEnable();
            addListener();
        }

        public override void OnDisable()
        {
            _partInput.OnDisable();
            _partOutput.OnDisable();
            removeListener();
            // The talent coroutine exists only after onSoldierBuilderStart has started it, hence
            // the null check before stopping.
            if (_Talent_YunChaoCheCor != null)
            {
                CoroutineHelper.Stop(_Talent_YunChaoCheCor);
            }
        }

        private void addListener()
        {
            // The create, death and corpse handlers pass int.MaxValue as the Messenger's third
            // argument and the others pass 0; how that value orders handlers is up to the
            // Messenger.
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Death, onSoldier_Death, int.MaxValue);
            _world.Messenger.Add(BattleWorldMsgID.CorpseDisappear, OnCorpseDisappear, int.MaxValue);
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Create, onSoldier_Create, int.MaxValue);
            _world.Messenger.Add(BattleWorldMsgID.SoldierEnterDefensiveCore, onSoldierEnterDefensiveCore, 0);
            _world.Messenger.Add(BattleWorldMsgID.NightRaid_StealComplete, onNightRaid_StealComplete, 0);
            // This handler removes itself once it has started the talent coroutine; with the
            // talent off it stays registered.
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilderStart, 0);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Death, onSoldier_Death);
            _world.Messenger.Remove(BattleWorldMsgID.CorpseDisappear, OnCorpseDisappear);
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Create, onSoldier_Create);
            _world.Messenger.Remove(BattleWorldMsgID.SoldierEnterDefensiveCore, onSoldierEnterDefensiveCore);
            _world.Messenger.Remove(BattleWorldMsgID.NightRaid_StealComplete, onNightRaid_StealComplete);
        }

        public override void LogicUpdate()
        {
            _partInput.LogicUpdate();
            _partOutput.LogicUpdate();
            // Each soldier in Soldiers gets its LogicUpdate here after the sub-parts, in
            // dictionary order.
            foreach (var pair in Soldiers)
            {
                pair.Value.LogicUpdate();
            }
        }

        private void onNightRaid_StealComplete(object obj)
        {
            // Each completed steal costs one HP; the guard stops this path at 0, so it can't push
            // HP negative.
            if (HP <= 0) return;
            HP -= 1;
        }

        private void onSoldier_Create(object obj)
        {
            var soldier = obj as SoldierBase;
            // Both factions are tracked, but only Offensive soldiers count toward
            // SoldierCreatedCount.
            Soldiers.Add(soldier.SoldierIndex, soldier);
            if (soldier.Faction != Faction.Offensive) return;
            SoldierCreatedCount++;
        }
        private void onSoldierEnterDefensiveCore(object obj)
        {
            // Once HP is 0 or less, further core entries are ignored; one entry can still take HP
            // below 0 (5 HP with CoreAttack 8 gives -3), which gameOver clamps to 0.
            if (HP <= 0) return;
            var soldier = obj as SoldierBase;
            HP -= soldier.Config.CoreAttack;
            // A soldier with LifeLevel 10 or more empties HP on entry whatever its CoreAttack;
            // SkillAllMonster spares the same soldiers.
            if (soldier.Config.LifeLevel >= 10)
            {
                HP = 0;
            }
        }

        private void onSoldier_Death(object obj)
        {
            var soldier = obj as SoldierBase;
            // Removed for both factions before the faction test, so defender deaths also leave
            // Soldiers.
            Soldiers.Remove(soldier.SoldierIndex);
            if (soldier.Faction != Faction.Offensive) return;

            // Read without a null check, so each Offensive soldier reaching this line must carry
            // the death info component.
            var info = soldier.GetComponent<SoldierDeathInfoComp>();


            switch (info.Type)
            {
                case DeathType.OtherKill:
                case DeathType.SkillKill:
                    // Bounty is paid unless the killer is still in Soldiers and is not a Defender:
                    // a Defender killer, or one no longer tracked, pays; a live Offensive killer
                    // does not.
                    if (!(Soldiers.ContainsKey(info.OrinigIndex) && Soldiers[info.OrinigIndex].Faction != Faction.Defender))
                    {
                        // bl增加小兵奖励
                        float add = soldier.Config.Bounty;
                        // 额外增加法夫纳老怪物悬赏
                        if (_world.BattleTalentConfig.BattleSceneBount.x> UnityEngine.Random.Range(0f,1f))
                        {
                            // BattleSceneBount.x acts as a chance against a uniform roll in [0,1]
                            // and y, cast to int, is the extra gold; with x = 0.25, y is added on
                            // about one kill in four.
                            add += (int)_world.BattleTalentConfig.BattleSceneBount.y;
                        }
                        // Kills by LeiPiJiNeng add the LeiLingZhu bounty on top and broadcast its
                        // exp to the hero statistics.
                        if (info.KillSkill==SkillNames.LeiPiJiNeng)
                        {
                            add += _world.BattleTalentConfig.LeiLingZhu_Bounty;
                            _world.Messenger.Broadcast(BattleWorldMsgID.Hero_ExpStatistics, _world.BattleTalentConfig.LeiLingZhu_Exp);
                        }

                        // Routed through GoldAddition so the reward multiplier and the GoldChanged
                        // broadcast apply.
                        GoldAddition(add);
                    }
                    break;
            }

            // 处理尸体
            if (info.Type == DeathType.OtherKill)
            {
                // Only OtherKill deaths leave a corpse; the key comes from info.soldier, and a
                // repeated index makes Add throw.
                Corpses.Add(info.soldier.SoldierIndex, info.soldier);
                // The DuiDuiPeng boom needs a killer still tracked as a Defender that owns that
                // skill, a kill not made by DuiDuiPeng itself, and a non-zero Config.Death.
                if (info.Type != DeathType.TimeEnd
                    && info.KillSkill != SkillNames.DuiDuiPeng
                    && Soldiers.ContainsKey(info.OrinigIndex)
                    && Soldiers[info.OrinigIndex].Faction == Faction.Defender)
                {
                    var skill = Soldiers[info.OrinigIndex].skillManager.Get(SkillNames.DuiDuiPeng) as DuiDuiPeng;
                    if (skill != null && soldier.Config.Death != 0)
                    {
                        // CreateBoom gets true when TerrainTypeHelper.Everything accepts the
                        // soldier's MoveArea, false otherwise.
                        if (TerrainTypeHelper.Everything(soldier.Config.MoveArea))
                        {
                            skill.CreateBoom(soldier.transform.position, true);
                        }
                        else
                        {
                            skill.CreateBoom(soldier.transform.position, false);
                        }
                        CoroutineHelper.Start(soldier.DestroyBodyBlood());
                    }
                }

                // 混屍鬼复活
                if (info.KillSkill == SkillNames.MoTuiGui
                    && Soldiers.ContainsKey(info.OrinigIndex)
                    && Soldiers[info.OrinigIndex].Faction == Faction.Defender)
                {
                    // When MoTuiGui made the kill and its Defender owner is still tracked, that
                    // skill casts its summon with the dead soldier.
                    var skill = Soldiers[info.OrinigIndex].skillManager.Get(SkillNames.MoTuiGui) as MoTuiGui;
                    if (skill != null)
                    {
                        skill.CastSummonSkill(soldier);
                    }

                }
            }
            // A boss death ends the battle at once, regardless of HP or counts; without a
            // BossLevel this check is skipped.
            if(_world.Terrain.BossLevel!=null && _world.Terrain.BossLevel.Boss== soldier.Config.SoldierType)
            {
                var sceneData = gameOver();
                CoroutineHelper.Start(showGameOverPanel(sceneData));
                _world.Part<StoryModePart>().DisableOperate();
                _world.GameOver = true;

                // Values are copied first so the loop can go on even if OnDeath changes Soldiers,
                // as onSoldier_Death does by removing entries.
                var copySoldiers= new SoldierBase[Soldiers.Count];
                Soldiers.Values.CopyTo(copySoldiers, 0);
                foreach (var item in copySoldiers)
                {
                    if(!item.IsDeath && item.Faction == Faction.Offensive)
                    {
                        // BossDeath matches neither the bounty cases nor the corpse branch above,
                        // so in this handler these deaths pay no gold and leave no corpse.
                        item.OnDeath(0, DeathType.BossDeath, SkillNames.None, 0);
                    }
                }
            }

        }

    
        /// <summary>
        /// Counts an Offensive death when its corpse disappears and decides loss or win; once
        /// GameOver is set nothing happens, not even the removal from Corpses.
        /// </summary>
        public void OnCorpseDisappear(object obj)
        {
            // 游戏已经胜利了
            if (_world.GameOver) return;
            var soldier = obj as SoldierBase;
            var objectIndex = soldier.SoldierIndex;
            Corpses.Remove(objectIndex);

            // Corpses removal applies to both factions; only Offensive soldiers go on to be
            // counted.
            if (soldier.Faction != Faction.Offensive) return;
            // 特殊场景,不判定
            if (_world.SceneConfig.SceneOrder < 0) return;
            SoldierDeathCount++;

            // 如果还有怪没出完，这时候出现了全灭。那么不算全灭
            if (SoldierCreatingCount > 0) return;

            // Loss is decided here, not on core entry: the battle ends when an attacker's corpse
            // disappears with HP at 0 or below and nothing is still spawning.
            if (HP <= 0)
            {
                var sceneData = gameOver();
                CoroutineHelper.Start(showGameOverPanel(sceneData));
                _world.Part<StoryModePart>().DisableOperate();
                _world.GameOver = true;
            }
            else if (SoldierDeathCount == SoldierCreatedCount)
            {
                // 有没完全部造完的村庄,暂时不算结束
                var builderManager = _world.Part<SoldierBuilderManager>();
                // Equal counts, e.g. 30 created and the 30th corpse gone, still wait while the
                // builder manager reports that building hasn't ended.
                if (!builderManager.BuildEnd)
                {
                    return;
                }

                var sceneData = gameOver();
                CoroutineHelper.Start(showGameOverPanel(sceneData));
                _world.Part<StoryModePart>().DisableOperate();
                _world.GameOver = true;
            }
        }
        /// <summary>
        /// Builds the result data and writes the same figures into the saved record; all three
        /// ending paths call it, and Score is fixed at 0.
        /// </summary>
        private MapSceneData gameOver()
        {
            // The record for this run is picked by RecordDataIndex; an index outside Records
            // throws.
            var record= GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex];
            // Clamped first so a negative HP from core damage is neither shown nor saved.
            if (HP < 0) HP = 0;

            var data = new MapSceneData();
            data.TurnIndex = _world.Part<SoldierBuilderManager>().CurrentTurn;
            data.Score = 0;
            data.HP = HP;
            data.MaxHP = MaxHP;
            data.SceneID = _world.SceneConfig.SceneID;
            data.Diffiuclty = record.Difficulty;
            data.Order = _world.SceneConfig.SceneOrder;
            data.Mode = _world.SceneConfig.SceneMode;
            // SceneOver runs before the save below so the written progress includes this scene.
            record.SceneOver(_world.SceneConfig.SceneID, HP, MaxHP, record.Difficulty, _world.Part<SoldierBuilderManager>().CurrentTurn,
                0, _world.SceneConfig.SceneMode, 
                _world.SceneConfig.SceneOrder,GlobalConfig.BattleSceneConfigs, GlobalConfig.GameMapGlobalConfigs);

            //保存游戏进度
            GameRecordDatas.Save();
            return data;
        }

        // 游戏结束.显示结束界面
        private IEnumerator showGameOverPanel(MapSceneData sceneData)
        {
            // The delay is measured in world time and polled once per frame, so the panel shows
            // once WorldTime has advanced by at least GameOverShowDelay since the ending.
            float delay = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.GameOverShowDelay].Single;
            float startTime = _world.WorldTime;
            while (_world.WorldTime - startTime < delay)
            {
                yield return null;
            }
            // 显示胜利界面
            _world.Messenger.Broadcast(BattleWorldMsgID.ShowGameOverPanel, sceneData);
            // The pause goes out right after the panel message, in the same frame.
            _world.Messenger.Broadcast(BattleWorldMsgID.GamePause, null);
        }

        /// <summary>
        /// Loads the single SkillPrefabs asset, keeps it in SkillPrefabs and returns it.
        /// </summary>
        public async Task<SkillPrefabs> PreloadSkillPrefabs()
        {
            var task = Addressables.LoadAssetAsync<SkillPrefabs>("Worlds/Battle/SkillPrefabs").Task;
            SkillPrefabs = await task;
            return await task;
        }

        public void GoldAddition(float bounty)
        {
            // With RewardAdd on, only positive amounts are multiplied: 5 becomes 50, while -3 is
            // subtracted unchanged.
            if (RunEnv.RewardAdd)
            {
                if (bounty>0f)
                {
                    bounty = bounty * 10f;
                }
            }

            Gold += bounty;
            // Listeners receive the new total, not the change.
            _world.Messenger.Broadcast(BattleWorldMsgID.GoldChanged, Gold);
        }

        public async Task<IList<SkeletonDataAsset>> PreloadSkeletonDataAsset()
        {  
            var handle = Addressables.LoadAssetsAsync<SkeletonDataAsset>("Battle.SkeletonDataAsset",null);
            // Loads all SkeletonDataAssets matching that key in one call and keeps the list for
            // GetSkeletonDataAsset.
            _spineAnimDatas = await handle.Task;
            return _spineAnimDatas;
        }

        public async Task<IList<Sprite>> PreloadBuildOperateSprite()
        {
            var task= Addressables.LoadAssetsAsync<Sprite>("Battle.BuildOperateSprite", null).Task;
            _buildOperateSprites = await task;
            return await task;
        }

        /// <summary>
        /// Linear scan by asset name returning the first match; null if the sprites aren't loaded
        /// yet or none matches.
        /// </summary>
        public Sprite GetBuildOperateSprite(string assetName)
        {
            if (_buildOperateSprites == null) return null;
            foreach (var one in _buildOperateSprites)
            {
                if (one.name == assetName) return one;
            }
            return null;
        }
        /// <summary>
        /// Same scan over the Spine data but without a null guard, so PreloadSkeletonDataAsset must
        /// have completed first.
        /// </summary>
        public SkeletonDataAsset GetSkeletonDataAsset(string assetName)
        {
            foreach (var one in _spineAnimDatas)
            {
                if (one.name == assetName) return one;
            }
            return null;
        }


        // 使用生成器实例化新的Spine
        public async Task<GameObject> InstantiateSpinePrefab(string spinePrefabName, Transform parent)
        {
            // The prefab comes through the shared cache; a null result is logged and null returned
            // instead of instantiating.
            var prefab = await GetPrefab(PrefabType.Spine, spinePrefabName);
            if (prefab == null)
            {
                Debug.LogError("[Spine加载失败]"+ spinePrefabName);
                return null;
            }

            // The instance is renamed to the requested name and centred on its parent.
            var spine =UnityEngine.Object.Instantiate(prefab, parent);
            spine.name = spinePrefabName;
            spine.transform.localPosition = Vector3.zero;
            return spine;
        }

        // 使用生成器实例化新的Spine
        public GameObject InstantiateSpinePrefab2(string spinePrefabName, Transform parent)
        {
            // Blocking counterpart of the method above, built on GetPrefab2 and WaitForCompletion.
            var prefab = GetPrefab2(PrefabType.Spine, spinePrefabName);
            if (prefab == null)
            {
                Debug.LogError("[Spine加载失败]" + spinePrefabName);
                return null;
            }

            var spine = UnityEngine.Object.Instantiate(prefab, parent);
            spine.name = spinePrefabName;
            spine.transform.localPosition = Vector3.zero;
            return spine;
        }

        /// <summary>
        /// Maps a prefab kind to its dotted cache key: Spine, Buff and Bullet append prefabName,
        /// any other kind uses its enum name under Battle.Comp and ignores prefabName;
        /// PrefabType.Spine with "Hero" gives "Battle.Spine.Hero", loaded from
        /// "Battle/Spine/Hero.prefab".
        /// </summary>
        public async Task<GameObject> GetPrefab(PrefabType prefabType,string prefabName="")
        {
            string path = "";
            switch (prefabType)
            {
                case PrefabType.Spine: path = $"Battle.Spine.{prefabName}"; break;
                case PrefabType.Buff: path = $"Battle.FX.Buff.{prefabName}"; break;
                case PrefabType.Bullet: path = $"Battle.FX.Bullet.{prefabName}"; break;
                default: path = $"Battle.Comp.{prefabType.ToString()}"; break;
            }
            if (string.IsNullOrEmpty(path))
                return null;
            return await GetPrefab(path);
        }

        /// <summary>
        /// Same key mapping as GetPrefab, resolved through the blocking GetPrefab2.
        /// </summary>
        public GameObject GetPrefab2(PrefabType prefabType, string prefabName = "")
        {
            string path = "";
            switch (prefabType)
            {
                case PrefabType.Spine: path = $"Battle.Spine.{prefabName}"; break;
                case PrefabType.Buff: path = $"Battle.FX.Buff.{prefabName}"; break;
                case PrefabType.Bullet: path = $"Battle.FX.Bullet.{prefabName}"; break;
                default: path = $"Battle.Comp.{prefabType.ToString()}"; break;
            }
            if (string.IsNullOrEmpty(path))
                return null;
            return GetPrefab2(path);
        }

        /// <summary>
        /// Warms the cache for three addresses one after another; being async void, callers can't
        /// await its completion.
        /// </summary>
        public async void ShortPreloadPrefab()
        {
            List<string> paths = new List<string>() { "Battle.Comp.SoldierAlert" , "Battle.Spine.H_Land_2_02", "Battle.Spine.Tower_Barracks_00"};
            foreach (var path in paths)
            {
                await GetPrefab(path);
            }
        }

        /// <summary>
        /// Coroutine that bulk-loads all GameObjects for each of four keys in turn and caches each
        /// as key + "." + name; an asset "Arrow" under "Battle.FX.Bullet" becomes
        /// "Battle.FX.Bullet.Arrow", the key GetPrefab(PrefabType.Bullet, "Arrow") builds.
        /// </summary>
        public IEnumerator PreloadPrefab()
        {
            List<string> paths = new List<string>(){ "Battle.FX.Buff",  "Battle.FX.Bullet" , "Battle.Comp" , "Battle.Spine"};
            foreach (var path in paths)
            {
                var task= Addressables.LoadAssetsAsync<GameObject>(path, null).Task;
                var awaiter = task.GetAwaiter();
                // Polls the task once per frame instead of blocking the main thread.
                while (!awaiter.IsCompleted)
                {
                    yield return null;
                }
                var assets = awaiter.GetResult();
                foreach (var one in assets)
                {
                    string prefabPath = path + "." + one.name;
                    // Entries already present win, so a prefab cached earlier by GetPrefab or an
                    // earlier key is kept.
                    if(!prefabs.ContainsKey(prefabPath))
                        prefabs.Add(prefabPath, one);
                }
                yield return null;
            }
        }

        /// <summary>
        /// Returns the cached prefab or loads it by turning dots into slashes and adding ".prefab";
        /// a null or empty path gives null.
        /// </summary>
        public async Task<GameObject> GetPrefab(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            if (!prefabs.ContainsKey(path))
            {
                Debug.Log("[GetPrefab]加载预制体" + path);
                var task = Addressables.LoadAssetAsync<GameObject>(path.Replace(".", "/") + ".prefab").Task;
                var prefab = await task;
                // Checked again after the await, since another call may have cached the same path
                // meanwhile and Add would throw on the duplicate.
                if (!prefabs.ContainsKey(path))
                    prefabs.Add(path, prefab);
                return prefab;
            }
            return prefabs[path];
        }

        public GameObject GetPrefab2(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            if (!prefabs.ContainsKey(path))
            {
                Debug.Log("[GetPrefab]加载预制体" + path);
                var handle = Addressables.LoadAssetAsync<GameObject>(path.Replace(".", "/") + ".prefab");
                // WaitForCompletion blocks the calling thread until the load ends, unlike
                // GetPrefab.
                GameObject prefab = handle.WaitForCompletion();
                if (!prefabs.ContainsKey(path))
                    prefabs.Add(path, prefab);
                return prefab;
            }
            return prefabs[path];
        }

        /// <summary>
        /// Returns tracked soldiers whose index is in indexs and who are alive, not on or part of a
        /// tower, not Corridor or Invisible, and not moving when filterMoveing is set; order
        /// follows Soldiers, not indexs.
        /// </summary>
        public List<SoldierBase> GetSoldiers(List<int> indexs,bool filterMoveing = true)
        {
            List<SoldierBase> soldiers = new List<SoldierBase>();
            if (indexs == null || indexs.Count == 0)
                return soldiers;
            foreach (var one in Soldiers.Values)
            {
                if (one.IsDeath) continue;
                if (one.IsOnTower) continue;
                if (one.IsTowerPart) continue;
                if (filterMoveing && one.moveComponent.IsMoveing)
                    continue;

                // 新增临时士兵的短暂存在类型,临时存在的士兵不能被打击到
                if (one.MovingType == MovingType.Corridor ||
                    one.MovingType == MovingType.Invisible)
                    continue;
                if (indexs.Contains(one.SoldierIndex))
                    soldiers.Add(one);
            }
            return soldiers;
        }
        /// <summary>
        /// Selects soldiers whose faction and moving type are both listed; an exception on one
        /// soldier is logged and the scan goes on.
        /// </summary>
        public List<SoldierBase> GetSoldiers(List<Faction> factions,List<MovingType> movingTypes)
        {
            List <SoldierBase> soldiers = new List<SoldierBase>();
            foreach (var one in Soldiers.Values)
            {
                try
                {
                    if (!factions.Contains(one.Faction)) continue;
                    if (!movingTypes.Contains(one.MovingType)) continue;
                    soldiers.Add(one);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.ToString());
                }
            }
            return soldiers;
        }
        /// <summary>
        /// Returns null for an unknown index instead of throwing.
        /// </summary>
        public SoldierBase GetSoldierByIndex(int index)
        {
            if (!Soldiers.ContainsKey(index)) return null;
            return Soldiers[index];
        }

        /// <summary>
        /// Kills Offensive soldiers below LifeLevel 10 as OtherKill deaths, selected by
        /// Config.Faction rather than the Faction property; targets are collected first in case
        /// OnDeath changes Soldiers.
        /// </summary>
        public void SkillAllMonster()
        {
            List<SoldierBase> deads = new List<SoldierBase>();
            foreach (var pair in Soldiers)
            {
                if (pair.Value.Config.Faction == Faction.Offensive)
                {
                    deads.Add(pair.Value);
                }
            }
            foreach (var soldier in deads)
            {
                if (soldier.Config.LifeLevel < 10)
                {
                    soldier.OnDeath(0, DeathType.OtherKill, SkillNames.None, 0);
                }
            }
        }

        #region TalentLogic

        // 运筹策外恭
        private void onSoldierBuilderStart(object obj)
        {
            // A zero YunChaoChe vector is treated as the talent being off; x is the interval in
            // seconds and y the gold per tick.
            if (_world.BattleTalentConfig.YunChaoChe == default(Vector2))
            {
                return;
            }
            _Talent_YunChaoCheCor = CoroutineHelper.Start(Talent_YunChaoChe());
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilderStart);
        }

        /// <summary>
        /// Kept so OnDisable can stop the income loop.
        /// </summary>
        Coroutine _Talent_YunChaoCheCor;
        private IEnumerator Talent_YunChaoChe()
        {
            var config = _world.BattleTalentConfig.YunChaoChe;
            while (true)
            {
                // WaitForSeconds uses scaled time; with (5, 2), 2 gold is added every 5 seconds
                // until the coroutine is stopped.
                yield return new WaitForSeconds(config.x);
                // Adds straight to Gold, so RewardAdd doesn't multiply it and no GoldChanged
                // message is sent.
                Gold += config.y;              
            }
        }
        #endregion
    }
}
