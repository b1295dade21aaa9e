/*
 * Checks achievement rules after battle events and unlocks each one whose conditions now hold.
 * Message handlers and internal methods called by other battle code first bump a counter in the
 * saved GameRecordData or in the per-battle SceneRecord. They then call matchAllScore, which runs
 * the static ScoreMatch against every still-locked ScoreConfig. An unlock records the key, queues
 * a popup on ScorePartOutput, may grant equipment, saves and, when Steam is initialized, sets the
 * Steam achievement. Preload must finish before any unlock or LogicUpdate, because the output
 * object is created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Worlds.GameMap;

namespace Worlds.Battle
{
    /// <summary>
    /// 成就系统
    /// </summary>
    public class ScorePart : EVLARO.Play.Part<BattleWorld>
    {
        /// <summary>
        /// Wildcard token used in rule fields to mean "match any value".
        /// </summary>
        public const string ANYTHING = "*";

        /// <summary>
        /// Created by Preload and null until then.
        /// </summary>
        private ScorePartOutput _partOutput;
        /// <summary>
        /// Saved record for the world's RecordDataIndex, holding cross-battle counters and the
        /// unlock lists that rules read.
        /// </summary>
        private GameRecordData record;

        /// <summary>
        /// A new instance per ScorePart, so its counts cover only the current battle.
        /// </summary>
        private SceneRecord _sceneRecord = new SceneRecord();

        /// <summary>
        /// Tower unlocks are granted here from the scene config, before any message listener is
        /// attached.
        /// </summary>
        public ScorePart(EVLARO.Play.WorldBase worldBase) : base(worldBase)
        {
            record = GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex];
            unlockTower();

        }

        /// <summary>
        /// The instance is renamed before ScorePartOutput is built, because that constructor finds
        /// the panel with GameObject.Find by that exact name.
        /// </summary>
        public async Task<GameObject> Preload()
        {
            Task<GameObject> _task = Addressables.InstantiateAsync("Worlds/Battle/UI_ScorePartPanel", null, false, true).Task;
            GameObject asset = await _task;

            asset.name = "UI_ScorePartPanel";
            asset.SetActive(true);

            _partOutput = new ScorePartOutput(_world);

            return await _task;
        }

        public override void Dispose()
        {
            _partOutput?.Dispose();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            _partOutput?.OnEnable();
            addListener();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            _partOutput?.OnDisable();
            record = null;
            removeListener();
        }

        /// <summary>
        /// Uses _partOutput without a null check, so Preload must have completed before the first
        /// update.
        /// </summary>
        public override void LogicUpdate()
        {
            _partOutput.LogicUpdate();
            base.LogicUpdate();
        }

        /// <summary>
        /// Each subscription has a matching Remove in removeListener, so handlers are attached once
        /// per enable cycle; Soldier_Death alone is added with an extra argument of 10.
        /// </summary>
        private void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Create, onSoldierCreate);
            _world.Messenger.Add(BattleWorldMsgID.ShowGameOverPanel, onShowGameOverPanel);
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Death, onSoldierDeath, 10);
            _world.Messenger.Add(BattleWorldMsgID.NewTip_ShowSoldierBox, onNewTip_ShowSoldierBox);
            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_BuySoldier, onBuildOperate_BuySoldier);
            _world.Messenger.Add(BattleWorldMsgID.EasterEgg, onEasterEgg);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Create, onSoldierCreate);
            _world.Messenger.Remove(BattleWorldMsgID.ShowGameOverPanel, onShowGameOverPanel);
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Death, onSoldierDeath);
            _world.Messenger.Remove(BattleWorldMsgID.NewTip_ShowSoldierBox, onNewTip_ShowSoldierBox);
            _world.Messenger.Remove(BattleWorldMsgID.BuildOperate_BuySoldier, onBuildOperate_BuySoldier);
            _world.Messenger.Remove(BattleWorldMsgID.EasterEgg, onEasterEgg);
        }
       
        //==================成就事件========//
        //新兵报到
        private void onBuildOperate_BuySoldier(object obj)
        {
            record.ScoreRecord.HireSoldierCount++;
            matchAllScore();
        }

        private void onNewTip_ShowSoldierBox(object obj)
        {
            record.ScoreRecord.NewSoldierTip++;
            matchAllScore();
        }

        /// <summary>
        /// Expects the message object to be a SoldierBase with a SoldierDeathInfoComp. The kill is
        /// logged in the saved record by skill, soldier type and faction, and only soldier types
        /// found in HeroConfigs count as hero deaths for this battle.
        /// </summary>
        private void onSoldierDeath(object obj)
        {
            SoldierBase _tmpSoldier = obj as SoldierBase;
            SoldierDeathInfoComp _infoComp = _tmpSoldier.GetComponent<SoldierDeathInfoComp>();
            record.ScoreRecord.Skillkill(_infoComp, _tmpSoldier.Config.SoldierType, Convert.ToInt32(_tmpSoldier.Config.Faction));

            if (GlobalConfig.HeroConfigs.ContainsKey(_tmpSoldier.Config.SoldierType))
            {
                _sceneRecord!.SetHeroDead();
            }
            matchAllScore();
        }

        /// <summary>
        /// Updates both the battle-only tally, read by BuildTowerCount rules, and the saved tally,
        /// read by BuildTowerCount2 rules.
        /// </summary>
        internal void BuildTower(TowerType targetType, int targetLevel)
        {
            _sceneRecord!.BuildTower(targetType, targetLevel);

            record.ScoreRecord.BuildTower(targetType, targetLevel);
            matchAllScore();
        }

        private void onShowGameOverPanel(object param)
        {
            // Re-checks only when the scene's HP is above zero, so this message unlocks nothing
            // after a lost battle.
            MapSceneData _data = (MapSceneData)param;

            if (_data.HP > 0)
            {
                matchAllScore();
            }
        }

        internal void SellTower()
        {
            record.ScoreRecord.SellTower++;
            matchAllScore();
        }

        /// <summary>
        /// Settle defaults to 0, so ordinary events only match configs whose Settle is 0; configs
        /// with another Settle value can unlock only when GameOverScore passes that value. Keys
        /// already in UnlockScore are skipped, so each achievement fires at most once per record.
        /// </summary>
        private void matchAllScore(int Settle = 0)
        {
            Dictionary<ScoreName, ScoreConfig>.Enumerator enumerator = GlobalConfig.ScoreConfigs.GetEnumerator();
            while (enumerator.MoveNext())
            {
                KeyValuePair<ScoreName, ScoreConfig> _sceneConfig = enumerator.Current;
                if (!record.UnlockScore.Contains(_sceneConfig.Key))
                {
                    if (ScoreMatch(_sceneConfig.Value, record, _sceneRecord!, Settle))
                    {
                        // The key is added before the save, so later events skip this achievement.
                        record.UnlockScore.Add(_sceneConfig.Key);

                        _partOutput.UnlockScore(_sceneConfig.Value);

                        // A WareId of 0 or below means no equipment reward.
                        if (_sceneConfig.Value.WareId > 0)
                        {
                            record.NewEquipments.Add(_sceneConfig.Value.WareId);
                        }
                        Debug.LogWarning("解锁成就:" + _sceneConfig.Value.Summary);

                        GameRecordDatas.Save();
                        // Steam is touched only when SteamManager reports it initialized;
                        // StoreStats sends the achievement that was just set.
                        if (SteamManager.Initialized)
                        { 
                            Steamworks.SteamUserStats.SetAchievement(_sceneConfig.Value.SteamName);
                            Steamworks.SteamUserStats.StoreStats();
                        }
                    }
                }
            }            
        }

        // ==============隐藏成就===============  //
        //发现bug
        void onEasterEgg(object param)
        {
            matchAllScore();
        }
        
        //新成员
        void onSoldierCreate(object param)
        {
            // Broadcasts Score_UnlockSoldier only the first time a soldier type appears in this
            // record; the type is then stored and saved, so later creations of it stay silent.
            SoldierBase _tmpSoldier = param as SoldierBase;
            if (!record.UnlockSoldiers.Contains(_tmpSoldier.Config.SoldierType))
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.Score_UnlockSoldier, _tmpSoldier.Config.SoldierType);

                record.UnlockSoldiers.Add(_tmpSoldier.Config.SoldierType);
                GameRecordDatas.Save();
            }
        }

        //使用技能
        public void SkillCast(SkillNames skillId)
        {
            _sceneRecord!.SkillCast(skillId);
            matchAllScore();
        }

        //关卡胜利
        public void GameOverScore(int Settle,int _star)
        {
            // The star must be stored before matching, because SceneStar and LevelPassTime rules
            // read it from the SceneRecord; the extra Save keeps counters even when nothing
            // unlocks.
            _sceneRecord!.SetStar( _star );

            matchAllScore(Settle);
            GameRecordDatas.Save();
        }

        /// <summary>
        /// Each Rule entry is turned into a string and split on '|'. Field 0 is the
        /// AchievementRuleType number and later fields are its arguments, with "*" as a wildcard
        /// wherever the case checks for it. Rules are ANDed: a failing rule returns false and
        /// reaching the end returns true, so a non-null, empty Rule list matches when Settle
        /// agrees. Several cases return their own result at once, so rules listed after them are
        /// not checked.
        /// </summary>
        public static bool ScoreMatch(ScoreConfig config, GameRecordData gameRecordData, SceneRecord sceneRecord, int Settle)
        {
            // A config with no Rule never unlocks.
            if (config.Rule == null)
            {
                return false;
            }

            if (config.ScoreID == ScoreName.heroloyal)
                Debug.Log(0);

            // Settle must agree exactly, which keeps end-of-battle configs apart from event-driven
            // ones.
            if (config.Settle != Settle)
            {
                return false;
            }
           
            //逐一检查判定项
            IEnumerator enumerator = config.Rule.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string[] _rule = enumerator.Current.ToString().Split('|');
                switch ((AchievementRuleType)StringHelper.ToInt32(_rule[0]))
                {
                    case AchievementRuleType.Star:
                        // Field 1 is a minimum: a value of 3 needs the record's Star to be at
                        // least 3.
                        if (gameRecordData.Star < StringHelper.ToInt32(_rule[1]))
                        {
                            return false;
                        }
                        break;

                    case AchievementRuleType.NewSoldierTip:
                        if (gameRecordData.ScoreRecord.NewSoldierTip < StringHelper.ToInt32(_rule[1]))
                        {
                            return false;
                        }
                        break;

                    case AchievementRuleType.SkillCastCount:
                        SkillNames _skillID = StringHelper.ToEnum<SkillNames>(_rule[1]);
                        if (sceneRecord.GetSkillCastCount(_skillID) < StringHelper.ToInt32(_rule[2]))
                        {
                            return false;
                        }
                        break;

                    // Fields are type, level and count, read through
                    // SceneRecord.GetBuildTowerCount, so only this battle's builds count.
                    case AchievementRuleType.BuildTowerCount:
                        if (sceneRecord.GetBuildTowerCount(_rule[1], _rule[2]) < StringHelper.ToInt32(_rule[3]))
                        {
                            return false;
                        }
                        break;

                    case AchievementRuleType.BuildTowerCount2:
                        {
                            string _towerType = _rule[1];
                            string _towerLevel = _rule[2];
                            int _buildCount = StringHelper.ToInt32(_rule[3]);
                            int _resultCount = 0;
                            // Reads the saved BuildTowers list with x as type, y as level and z as
                            // a count. With level "*" it sums z over level-1 entries of the type;
                            // with a level given it counts entries, not z, at that level or above.
                            // Entries (1,1,4), (1,3,1), (2,2,1) give 4 for type 1 at level "*" and
                            // 2 for type "*" at level 2.
                            foreach (Vector3Int tower in gameRecordData.ScoreRecord.BuildTowers)
                            {
                                if (_towerLevel == ANYTHING)
                                {
                                    if (_towerType == ANYTHING || StringHelper.ToInt32(_towerType) == tower.x)
                                    {
                                        if (tower.y == 1)
                                        {
                                            _resultCount += tower.z;
                                        }
                                    }
                                }
                                else
                                {
                                    if (_towerType == ANYTHING || StringHelper.ToInt32(_towerType) == tower.x)
                                    {
                                        if (StringHelper.ToInt32(_towerLevel) <= tower.y)
                                        {
                                            _resultCount++;
                                        }
                                    }
                                }


                            }
                            if (_resultCount < _buildCount)
                            {
                                return false;
                            }
                            break;
                        }

                    case AchievementRuleType.DispatchCount:
                        // Passes only when the saved Dispatch counter minus one reaches field 1; a
                        // value of 3 needs 4 dispatches.
                        if (gameRecordData.ScoreRecord.Dispatch - 1 < StringHelper.ToInt32(_rule[1]))
                        {
                            return false;
                        }
                        break;

                    case AchievementRuleType.DispatchOneTime:
                        // Counts this battle's dispatches timed below field 1, then applies the
                        // same minus-one offset against field 2.
                        if (sceneRecord.GetDispatchCount(StringHelper.ToFloat(_rule[1])) - 1 < StringHelper.ToInt32(_rule[2]))
                        {
                            return false;
                        }
                        break;

                    case AchievementRuleType.KillSoldier:
                        {
                            // Fields 1 to 3 filter kills by skill, soldier type and faction, each
                            // allowing "*"; field 4 is the minimum of the summed Count values.
                            int _soldierCount = 0;
                            foreach (ScoreRecord.KillSoldier _killSoldier in gameRecordData.ScoreRecord.KillSoldiers)
                            {
                                if (_rule[1] == ANYTHING || StringHelper.ToEnum<SkillNames>(_rule[1]) == _killSoldier.SkillId)
                                {
                                    if (_rule[2] == ANYTHING || _rule[2] == _killSoldier.SoldierType)
                                    {
                                        if (_rule[3] == ANYTHING || StringHelper.ToInt32(_rule[3]) == Convert.ToInt32(_killSoldier.SoldierFaction))
                                        {
                                            _soldierCount += _killSoldier.Count;
                                        }
                                    }
                                }
                            }
                            if (_soldierCount < StringHelper.ToInt32(_rule[4]))
                            {
                                return false;
                            }
                            break;
                        }

                    case AchievementRuleType.SellTower:
                        if (gameRecordData.ScoreRecord.SellTower < StringHelper.ToInt32(_rule[1]))
                        {
                            return false;
                        }
                        break;

                    case AchievementRuleType.BarracksMove:
                        if (gameRecordData.ScoreRecord.BarracksMove < StringHelper.ToInt32(_rule[1]))
                        {
                            return false;
                        }
                        break;

                    case AchievementRuleType.WaveWithOutDispatch:
                        { 
                            // Reads SoldierBuilderManager from the current world and fails when
                            // TurnCount minus one is greater than the number of this battle's
                            // dispatches timed before MaxDowncount.
                            SoldierBuilderManager _soldierBuilder = EVLARO.Play.WorldBase.Current.Part<SoldierBuilderManager>();
                            if (_soldierBuilder.TurnCount - 1 > sceneRecord.GetDispatchCount( _soldierBuilder.MaxDowncount ))
                            {
                                return false;
                            }
                        }
                        break;

                    case AchievementRuleType.HireSoldierCount:
                        if (gameRecordData.ScoreRecord.HireSoldierCount < StringHelper.ToInt32(_rule[1]))
                        {
                            return false;
                        }
                        break;

                    case AchievementRuleType.HeroLevelAndUnlock: //柑橘帕里斯忠诚度
                        {
                            // Matches when a hero record of the type in field 1, or of any type
                            // with "*", has at least the level in field 2, and the record also
                            // holds a scene whose SceneID equals that hero's UnLock value in
                            // HeroConfigs.
                            int _lockedLevel = StringHelper.ToInt32(_rule[2]);
                            foreach (HeroRecord _item in gameRecordData.HeroRecords)
                            {
                                if (_rule[1] == ANYTHING || _rule[1] == _item.SoldierType)
                                {
                                    if (gameRecordData.MapSceneDatas.Exists(s => s.SceneID == GlobalConfig.HeroConfigs[_item.SoldierType].UnLock))
                                    {
                                        if (_item.Level >= _lockedLevel)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                            return false;
                        }

                    case AchievementRuleType.LevelPassTime:
                        {
                            // Scans scenes with HP above zero and filters on scene ID, mode and
                            // difficulty, then on this battle's star count being at least field 4
                            // and its hero deaths equalling field 6. The first scene that passes
                            // every filter returns true.
                            foreach (MapSceneData item in gameRecordData.MapSceneDatas)
                            {
                                if (item.HP > 0)
                                {
                                    if (_rule[1] == ANYTHING || StringHelper.ToInt32(_rule[1]) == item.SceneID)
                                    {
                                        if (_rule[2] == ANYTHING || StringHelper.ToEnum<SceneMode>(_rule[2]) == item.Mode)
                                        {
                                            if (_rule[3] == ANYTHING || StringHelper.ToInt32(_rule[3]) == item.Diffiuclty)
                                            {
                                                if (_rule[4] == ANYTHING || StringHelper.ToInt32(_rule[4]) <= sceneRecord.GetStar())
                                                {
                                                    if (_rule[6] == ANYTHING || StringHelper.ToInt32(_rule[6]) == sceneRecord.GetHeroDead())
                                                    {
                                                        return true;
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            return false;
                        }
                    case AchievementRuleType.SceneStar:
                        // This battle's star result must equal field 1 exactly; a higher result
                        // fails too.
                        if (sceneRecord.GetStar() != StringHelper.ToInt32(_rule[1]))
                        {
                            return false;
                        }
                        break;

                    case AchievementRuleType.CompleteDifficultyAndMode:
                        {
                            // Counts completed scenes with difficulty at least field 1, a matching
                            // mode, and stars of at least field 3, computed by
                            // GameRecordData.GetStar from the battle scene configs; it succeeds
                            // when the count reaches field 4.
                            int _completeCount = 0;

                            foreach (MapSceneData item in gameRecordData.MapSceneDatas)
                            {
                                if (item.HP > 0)
                                {
                                    if (_rule[1] == ANYTHING || StringHelper.ToInt32(_rule[1]) <= item.Diffiuclty)
                                    {
                                        if (_rule[2] == ANYTHING || StringHelper.ToEnum<SceneMode>(_rule[2]) == item.Mode)
                                        {
                                            if (_rule[3] == ANYTHING || StringHelper.ToInt32(_rule[3]) <= GameRecordData.GetStar(GlobalConfig.BattleSceneConfigs, item))
                                            {
                                                _completeCount++;
                                            }
                                        }
                                    }
                                }
                            }
                            if (_completeCount >= StringHelper.ToInt32(_rule[4]))
                            {
                                return true;
                            }
                            return false;
                        }
                    case AchievementRuleType.EasterEgg:
                        {
                            // Needs a saved easter egg whose id is field 1 and whose Count equals
                            // field 2; a Count above it does not match.
                            foreach (var _item in gameRecordData.ScoreRecord.EasterEggs)
                            {
                                if (_item.EasterEggId == StringHelper.ToInt32(_rule[1]) && _item.Count == StringHelper.ToInt32(_rule[2]))
                                {
                                    return true;
                                }
                            }
                            return false;
                        }
                    case AchievementRuleType.NeverBeenHit:  //无暇魔女
                        {
                            // Compares the current run of consecutive misses kept in SceneRecord
                            // with field 1.
                            return sceneRecord.SKill_4005_Miss >= StringHelper.ToInt32(_rule[1]) ;
                        }
                    case AchievementRuleType.ZhuFuZhanShi:  //主父战士
                        {
                            return gameRecordData.ScoreRecord.Kill_ZhuFuZhanShi >= StringHelper.ToInt32(_rule[1]);
                        }
                    case AchievementRuleType.OneWeekHuman: //体验一周人类
                        {
                            // Measures hours since the record set was created, using local time,
                            // against field 1.
                            return (DateTime.Now - GameRecordDatas.RecordDatas.CreateTime).TotalHours >= StringHelper.ToInt32(_rule[1]);
                        }
                    case AchievementRuleType.SceneStarCount: //鲍鲍奖励
                        {
                            // Field 1 is the star threshold and every later field is a scene ID;
                            // each listed scene needs a saved entry with at least that many stars.
                            // Fields [type, 3, 101, 102] give _num 2 and check scenes 101 and 102.
                            int _num = _rule.Length - 2;
                            int _star = StringHelper.ToInt32(_rule[1]);

                            for (int i = 0; i < _num; i++)
                            {
                                int _sceneId = StringHelper.ToInt32(_rule[i + 2]);
                                bool _unlock = false;
                                foreach (var item in gameRecordData.MapSceneDatas)
                                {
                                    if (item.SceneID == _sceneId)
                                    {
                                        if(GameRecordData.GetStar(GlobalConfig.BattleSceneConfigs, item) >= _star)
                                        { 
                                            _unlock = true;
                                        }
                                    }
                                }

                                if (!_unlock)
                                {
                                    return false;
                                }
                            }
                            return true;
                        }

                    case AchievementRuleType.UnlockAllDungeons: //逐火者
                        {
                            // Passes once Kill_YiXingHuangHou has counted at least one kill.
                            return gameRecordData.ScoreRecord.Kill_YiXingHuangHou > 0;
                        }
                }
            }
            return true;
        }
        //================成就事件============//  

        //移动兵营    
        internal void BarracksMove()
        {
            record.ScoreRecord.BarracksMove++;
            matchAllScore();
        }

        //派兵时间
        internal void Dispatch(float v)
        {
            // v is stored as a dispatch time for this battle while the saved total goes up by one,
            // so both DispatchOneTime and DispatchCount rules see it.
            _sceneRecord!.Dispatch(v);
            record.ScoreRecord.Dispatch++;
            matchAllScore();
        }
        
        internal void SetSKill_4005_Miss(bool miss)
        {
            _sceneRecord!.SetSKill_4005_Miss(miss);
            matchAllScore();
        }

        //击杀主父战士
        internal void Kill_ZhuFuZhanShi()
        {
            record.ScoreRecord.Kill_ZhuFuZhanShi++;
            matchAllScore();
        }

        //杀死一星皇后
        internal void Kill_YiXingHuangHou()
        {
            record.ScoreRecord.Kill_YiXingHuangHou++;
            matchAllScore();
        }        

        /// <summary>
        /// 根据成就解锁塔
        /// </summary>
        private void unlockTower()
        {
            // Tower types 1 to 4 each get levels 2 up to a cap, and types listed in DisableTowers
            // are skipped. The cap is 5 unless a BuildLock entry has x equal to the type, in which
            // case its y is used. With BuildLock (2,3), type 2 gets levels 2 and 3; a cap below 2
            // grants nothing, and level 1 is never added here. Save runs after each new pair.
            BattleSceneConfig battleSceneConfig = _world.SceneConfig;
            int[] _disableTowers = battleSceneConfig.DisableTowers;
            Vector2[] _buildLocks = battleSceneConfig.BuildLock;
            for (int _towerType = 1; _towerType < 5; _towerType++)
            {   
                if (EVLARO.Core.CollectionHelper.IndexOf(_disableTowers, (TowerType)_towerType) > -1)
                {
                    continue;
                }

                int _startBuildLock = 5;

                int _lockIndex = EVLARO.Core.CollectionHelper.IndexOf(_buildLocks, v2i => v2i.x == _towerType);
                if (_lockIndex > -1)
                {
                    _startBuildLock = (int)_buildLocks[_lockIndex].y;
                }

                for (int _towerLevel = 2; _towerLevel < 6; _towerLevel++)
                {
                    if (_towerLevel > _startBuildLock)
                    {
                        break;
                    }

                    Vector2Int _tower = new Vector2Int(_towerType, _towerLevel);
                    if (!record.UnlockTowers.Contains(_tower))
                    {
                        record.UnlockTowers.Add(_tower);
                        GameRecordDatas.Save();
                    }
                }
            }

        }
    }


}
