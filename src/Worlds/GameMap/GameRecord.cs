/*
 * Holds a player's saved progress and the settings shared by all saves, and moves them to and from
 * a JSON file in Unity's persistent data folder. GameRecordDatas keeps a static RecordDatas set,
 * holding one GameRecordData per slot, which LoadLocalData must fill before Save is called. Battle
 * results come in through SceneOver, which updates per-scene MapSceneData entries and adds
 * placeholder entries for scenes that a win unlocks. Star, the mode counters and GetSurplusStar
 * then derive spendable stars from those entries through GetStar. HeroRecord turns an accumulated
 * score into a level, and ScoreRecord tallies battle statistics such as kills, towers built and
 * easter eggs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// 游戏的记录数据，会通过json来存储
/// </summary>
/// 
using Worlds.Battle;


namespace Worlds.GameMap
{
    /// <summary>
    /// One save slot. JsonUtility stores its public fields; the read-only properties such as Star
    /// are not stored and are recomputed from MapSceneDatas on every read.
    /// </summary>
    [Serializable]
    public class GameRecordData
    {
        /// <summary>
        /// 次元天赋
        /// </summary>
        public int[] TalentTree = new int[6];
        /// <summary>
        /// 次元天赋每一行的参数
        /// </summary>
        public int[] TalentParam = new int[6];

        /// <summary>
        /// One entry per scene that was played or unlocked by a win. Unlock placeholders have HP 0,
        /// which Star and the mode counters skip, so only won scenes count.
        /// </summary>
        public List<MapSceneData> MapSceneDatas;

        public List<string> UnlockSoldiers = new List<string> { "玄武新兵" };
        public List<Vector2Int> UnlockTowers = new List<Vector2Int> { new Vector2Int(1, 1), new Vector2Int(2, 1), new Vector2Int(3, 1), new Vector2Int(4, 1) };
        public List<ScoreName> UnlockScore = new List<ScoreName>();
        public ScoreRecord ScoreRecord = new ScoreRecord();

        public List<HeroRecord> HeroRecords = new List<HeroRecord>();

        public string CurrentHero = "黎朝使者万朔";

        /// <summary>
        /// Total stars over won scenes, each scored by GetStar against the global scene table; for
        /// example, wins worth 3, 2 and 1 star give 6.
        /// </summary>
        public int Star
        {
            get
            {
                int star = 0;
                foreach (var item in MapSceneDatas)
                {
                    if (item.HP > 0)
                    {
                        star += GetStar(GlobalConfig.BattleSceneConfigs, item);
                    }
                }
                return star;
            }
        }
        /// <summary>
        /// Counts won scenes played in Hero mode; Steel and NightRaid below repeat the same loop
        /// for their modes. SceneOver keeps one entry per SceneID, so replaying a scene does not
        /// add to the count.
        /// </summary>
        public int Hero
        {
            get
            {
                int num = 0;
                foreach (var item in MapSceneDatas)
                {
                    if (item.Mode == SceneMode.Hero && item.HP > 0)
                    {
                        num++;
                    }
                }
                return num;
            }
        }
        public int Steel
        {
            get
            {
                int num = 0;
                foreach (var item in MapSceneDatas)
                {
                    if (item.Mode == SceneMode.Steel && item.HP > 0)
                    {
                        num++;
                    }
                }
                return num;
            }
        }
        public int NightRaid
        {
            get
            {
                int num = 0;
                foreach (var item in MapSceneDatas)
                {
                    if (item.Mode == SceneMode.NightRaid && item.HP > 0)
                    {
                        num++;
                    }
                }
                return num;
            }
        }
        /// <summary>
        /// Returns the stored record for a soldier type. On the first request it creates one from
        /// the hero config and appends it, so later calls and saves reuse the same object. The type
        /// must exist in GlobalConfig.HeroConfigs for the creation path to work.
        /// </summary>
        public HeroRecord GetHeroRecord(string soldierType)
        {
            var hero = HeroRecords.Find(t => t.SoldierType == soldierType);
            if (hero == null)
            {
                hero = new HeroRecord(GlobalConfig.HeroConfigs[soldierType]);
                HeroRecords.Add(hero);
            }
            return hero;
        }

        /// <summary>
        /// 卡车等级
        /// </summary>
        public int CartLevel = 1;
        /// <summary>
        /// 选中的守护配置Id
        /// </summary>
        public List<int> GuardId = new List<int>();
        public GuideRecord Guide = new GuideRecord();
        /// <summary>
        /// 调查益存取器Id
        /// </summary>
        public int[] Equipment = new int[3];
        public List<int> NewEquipments= new List<int>();

        /// <summary>
        /// 关卡地图坐标或处于灯界的坐标
        /// </summary>
        public Vector2Int CampMapOrLight = new Vector2Int(1, 1);
        public List<int> NewUnlockCampMap = new List<int>();
        public List<int> NewUnlockHero = new List<int>();

        public int Difficulty;
        /// <summary>
        /// 守护配置是否保存过配置
        /// </summary>
        public bool GuardSave;
        public int NewUnlockSceneLevel;
        public int ThanksPlay;
        /// <summary>
        /// 战术目标指引进入过夜袭
        /// </summary>
        public bool GuideNight = true;



        public static GameRecordData Decode(string json)
        {
            return JsonUtility.FromJson<GameRecordData>(json);
        }

        public string Encode()
        {
            return JsonUtility.ToJson(this);
        }




        /// <summary>
        /// Stars still available to spend: Star minus the stars already paid for talents and for
        /// the cart level. Each talent row i costs the Stars of its first cur entries in
        /// talentPart, where cur is TalentTree[i] minus 5 times TalentParam[i].
        /// </summary>
        public int GetSurplusStar(TalentPart talentPart)
        {
            int useStar = 0;
            // A missing talent array is replaced in place with six zeros, so the loop has a value
            // to read for every row.
            if (TalentTree == null)
            {
                TalentTree = new int[6];
            }
            for (int i = 0; i < 6; i++)
            {
                int v = TalentTree[i];
                // Example: TalentTree[0] = 7 and TalentParam[0] = 1 give cur = 2, which charges
                // columns 1 and 2 of row 1. A cur of zero or less charges nothing for that row.
                int cur = v - 5 * TalentParam[i];

                for (int j = 0; j < cur; j++)
                {
                    // talentPart is indexed from 1 for both row and column, hence i + 1 and j + 1.
                    TalentConfig config = talentPart[i + 1, j + 1];
                    useStar += config.Stars;
                }
            }
            // The current cart level's Cost is charged as well, so raising CartLevel lowers the
            // result even when no talents have been bought.
            useStar += GlobalConfig.CartConfigs[CartLevel].Cost;
            return Star - useStar;
        }

        /// <summary>
        /// Records the outcome of one battle, where hp above 0 means a win. The first play of a
        /// scene appends a full record, and a replay merges into the existing one. A win then
        /// unlocks the scenes listed in the scene's UnlockOrder.
        /// </summary>
        public void SceneOver(int sceneID, int hp, int maxHP, int diffiuclty, int trunIndex, int score, SceneMode sceneMode, int order, BattleSceneConfig[] sceneConfigs, Dictionary<GameMapGlobalConfigKey, GameMapGlobalConfig> gameMapGlobal)
        {
            var index = MapSceneDatas.FindIndex(s => s.SceneID == sceneID);
            if (index == -1)
            {
                MapSceneData mapData = new MapSceneData()
                {
                    SceneID = sceneID,
                    HP = hp,
                    MaxHP = maxHP,
                    Diffiuclty = diffiuclty,
                    TurnIndex = trunIndex,
                    Score = score,
                    Mode = sceneMode,
                    Order = order
                };
                MapSceneDatas.Add(mapData);
            }
            else
            {
                // A throwaway record built from the new result, used only so GetStar can compare
                // it with the stored one.
                MapSceneData mapData = new MapSceneData()
                {
                    SceneID = sceneID,
                    HP = hp,
                    MaxHP = maxHP,
                    Diffiuclty = diffiuclty,
                    TurnIndex = trunIndex,
                    Score = score,
                    Mode = sceneMode,
                    Order = order
                };
                int starNew = GetStar(GlobalConfig.BattleSceneConfigs, mapData);
                int starOld = GetStar(GlobalConfig.BattleSceneConfigs, MapSceneDatas[index]);
                // HP and MaxHP are replaced together, and only on a strict star gain, so a replay
                // with equal or fewer stars keeps the better result. For example, if the stored
                // result is 2 stars, a new 3-star result overwrites it but a new 2-star result
                // does not.
                if (starNew > starOld)
                {
                    MapSceneDatas[index].HP = hp;
                    MapSceneDatas[index].MaxHP = maxHP;
                }
                // 记录最大的回合数
                if (MapSceneDatas[index].TurnIndex < trunIndex)
                {
                    MapSceneDatas[index].TurnIndex = trunIndex;
                }
                // 记录最大的得分
                if (MapSceneDatas[index].Score < score)
                {
                    MapSceneDatas[index].Score = score;
                }

                // 记录最大难度
                if (hp > 0 && MapSceneDatas[index].Diffiuclty < diffiuclty)
                {
                    // Reached only on a win, so a loss at a harder difficulty leaves the stored
                    // value unchanged.
                    MapSceneDatas[index].Diffiuclty = diffiuclty;
                }
                // 记录模式，每次都会记录
                MapSceneDatas[index].Mode = sceneMode;
                // Order is overwritten each time, like Mode, and GetStar returns 0 for any
                // negative Order.
                MapSceneDatas[index].Order = order;
            }


            if (hp > 0)
            {
                // 胜利了的话，把解锁的关卡设置到记录里
                BattleSceneConfig config = Array.Find<BattleSceneConfig>(sceneConfigs, c => c.SceneID == sceneID);
                // Reached only on a win. The finished scene's config is looked up in the
                // sceneConfigs argument, and a null UnlockOrder means the scene unlocks nothing.
                if (config.UnlockOrder != null)
                {
                    int[] array = config.UnlockOrder;
                    for (int i = 0; i < array.Length; i++)
                    {
                        int order2 = array[i];
                        // && binds tighter than ||, so this matches a scene with the listed
                        // SceneOrder in either Default or Loop mode, taking the first match in
                        // array order.
                        BattleSceneConfig config2 = Array.Find<BattleSceneConfig>(sceneConfigs, (BattleSceneConfig c) => c.SceneOrder == order2 && c.SceneMode == SceneMode.Default || c.SceneOrder == order2 && c.SceneMode == SceneMode.Loop);
                        // The existence check stops replays from adding duplicate entries or
                        // flagging scenes as newly unlocked a second time.
                        if (!MapSceneDatas.Exists(s => s.SceneID == config2.SceneID))
                        {
                            // A placeholder with HP 0 marks the scene as unlocked without counting
                            // it as won or giving it stars.
                            MapSceneDatas.Add(new MapSceneData()
                            {
                                HP = 0,
                                SceneID = config2.SceneID,
                                Score = 0,
                                Diffiuclty = 0,
                                TurnIndex = 0,
                                Mode = SceneMode.Default,
                                Order = config2.SceneOrder
                            });
                            // Overwritten for each scene unlocked, so after a win with several
                            // unlocks it holds the SceneOrder of the last one.
                            NewUnlockSceneLevel = config2.SceneOrder;
                            // Hero and camp-map unlock keys are the scene ID offset by 10000000,
                            // the next level's SceneID in the table's numbering: winning 1001
                            // notes UnLock 10001001.
                            int tempSceneID = sceneID + 10000000;
                            // Any hero or camp map whose UnLock equals the offset key is queued in
                            // the New lists. This check runs once for each scene that this win
                            // newly unlocks.
                            if (GlobalConfig.HeroConfigs.Values.ToList().Exists(s => s.UnLock == tempSceneID))
                            {
                                NewUnlockHero.Add(tempSceneID);
                            }
                            if (GlobalConfig.CampMapConfigs.Values.ToList().Exists(s => s.UnLock == tempSceneID))
                            {
                                NewUnlockCampMap.Add(tempSceneID);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Upper bound for Star. Each enabled scene with a non-negative SceneOrder is worth 3 in
        /// Default mode and 1 in any other mode, which is the most GetStar can award for it.
        /// </summary>
        public int GetMaxStar(BattleSceneConfig[] configs)
        {
            int num = 0;
            foreach (var item in configs)
            {
                if (item.Enable && item.SceneOrder >= 0)
                {
                    if (item.SceneMode == SceneMode.Default)
                    {
                        num += 3;
                    }
                    else
                    {
                        num += 1;
                    }
                }
            }
            return num;
        }


        /// <summary>
        /// Stars for one scene record. Unknown or disabled scenes and a negative Order give 0.
        /// Non-Default modes give 1 for a win and 0 otherwise, and Default mode grades the result
        /// by HP lost.
        /// </summary>
        public static int GetStar(BattleSceneConfig[] battleSceneConfigs, MapSceneData scene)
        {
            var config = EVLARO.Core.CollectionHelper.Find<BattleSceneConfig>(battleSceneConfigs, sc => sc.SceneID == scene.SceneID);
            int star = 0;
            if (config == null || !config.Enable || scene.Order < 0)
            {
                return star;
            }
            else if (scene.Mode != SceneMode.Default)
            {
                if (scene.HP > 0)
                {
                    star = 1;
                }
                return star;
            }
            var MapMaxHP = scene.MaxHP;
            // A MaxHP of 0 is read as 20.
            if (MapMaxHP == 0)
            {
                MapMaxHP = 20;
            }
            var MapHP = scene.HP;
            if (MapHP <= 0)
            {
                // 失败了1星都没有
                return star;
            }


            // Grades by HP lost: 11 or more gives 1 star, 3 to 10 gives 2, and 0 to 2 gives 3.
            // With MaxHP 20, HP 18 gives 3 stars, HP 15 gives 2 and HP 9 gives 1.
            if (MapMaxHP - MapHP >= 11)
            {
                star = 1;
            }
            else if (MapMaxHP - MapHP > 2)
            {
                star = 2;
            }
            else
            {
                star = 3;
            }
            return star;
        }
        /// <summary>
        /// Maps difficulty 0, 1 and 2 to fixed string keys; any other value returns the default key
        /// set before the switch.
        /// </summary>
        public static string GetDiffiucltyName(int diffiuclty)
        {
            string name = "6";
            switch (diffiuclty)
            {
                case 0:
                    name = "7";
                    break;
                case 1:
                    name = "8";
                    break;
                case 2:
                    name = "9";
                    break;
                default:
                    break;
            }
            return name;
        }/// <summary>
         /// 获取难度的语言表，改变难度后改变字体
         /// </summary>
         /// <param name="diffiuclty"></param>
         /// <returns></returns>
        public static string GetDiffiucltyTextId(int diffiuclty)
        {
            // Same shape as GetDiffiucltyName but with a different key set, and out-of-range
            // values get the same default.
            string TextId = "6";
            switch (diffiuclty)
            {
                case 0:
                    TextId = "223";
                    break;
                case 1:
                    TextId = "224";
                    break;
                case 2:
                    TextId = "225";
                    break;
                default:
                    break;
            }
            return TextId;
        }

        /// <summary>
        /// Returns a string key for each of the five listed modes; any mode not listed keeps the
        /// default key.
        /// </summary>
        public static string GetSceneModeName(SceneMode mode)
        {
            string name = "6";
            switch (mode)
            {
                case SceneMode.Default:
                    name = "78";
                    break;
                case SceneMode.Hero:
                    name = "79";
                    break;
                case SceneMode.Steel:
                    name = "80";
                    break;
                case SceneMode.Loop:
                    name = "13";
                    break;
                case SceneMode.NightRaid:
                    name = "12";
                    break;
            }
            return name;
        }

    }

    /// <summary>
    /// Per-scene result stored in a save. HP is what was left at the end of the battle, so HP above
    /// 0 marks a win, and GetStar grades HP against MaxHP.
    /// </summary>
    [Serializable]
    public class MapSceneData
    {
        public int TurnIndex;
        public int Score;
        public int HP;
        public int MaxHP;
        public int SceneID;
        public int Diffiuclty;
        public SceneMode Mode;
        public int Order;
        public int Star;
    }

    [Serializable]
    public class HeroRecord
    {
        public string SoldierType;
        public int[] TalentTree;
        public float Score;

        /// <summary>
        /// Score progress inside the current level: Score minus the thresholds of all completed
        /// levels. With Score 100, Level is 3, so 15 and 80 are subtracted, giving 5.
        /// </summary>
        public int LvScore
        {
            get
            {
                int v = (int)Score;
                for (int i = 0; i < Level - 1; i++)
                {
                    v -= Score2Level[i];
                }
                return v;
            }
        }
        /// <summary>
        /// Sum of Score2Count over levels 1 through Level. With Score 100 (level 3) that is 0 + 3 +
        /// 3 = 6.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                for (int i = 0; i < Level; i++)
                {
                    count += Score2Count[i];
                }
                return count;
            }
        }
         /// <summary>
         /// Walks Score2Level, subtracting each threshold the remaining score reaches; the first
         /// threshold it cannot reach gives the level. For Score 100: 100 - 15 = 85, then 85 - 80 =
         /// 5, and 5 &lt; 100, so the level is 3. A score covering all ten thresholds (1355 in
         /// total) returns 10.
         /// </summary>
         public int Level
         {
             get
             {
                 float value = Score;
                 int length = Score2Level.Length;
                 for (int i = 0; i < length; i++)
                 {
                     if (value < Score2Level[i])
                     {
                         return i + 1;
                     }
                     value -= Score2Level[i];
                 }
                 return length;
    }
        }
        /// <summary>
        /// Points needed to pass each level, indexed by level minus 1; Score2Count below uses the
        /// same indexing.
        /// </summary>
        public readonly int[] Score2Level = { 15, 80, 100, 120, 140, 140, 180, 160, 180, 240 };
        public readonly int[] Score2Count = { 0, 3, 3, 4, 3, 3, 4, 3, 3, 4 };
        public const int MAX_Y = 3;
        public const int MAX_X = 5;
        private HeroRecord() { }
        /// <summary>
        /// Seeds Score with the thresholds of every level below config.Level, so the new record's
        /// Level equals the configured level. For config.Level 3 that is 15 + 80 = 95, which Level
        /// reads as level 3 with 0 progress.
        /// </summary>
        public HeroRecord(HeroConfig config)
        {
            SoldierType = config.SoldierType;
            TalentTree = new int[5];
            if (Score == 0)
            {
                int length = Score2Level.Length;
                for (int i = 0; i < length; i++)
                {
                    if (i + 1 < config.Level)
                    {
                        Score += Score2Level[i];
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Per-save battle statistics. Tower builds are packed as a Vector3Int of (tower type, level,
    /// count), and kills are keyed by skill, soldier type and faction.
    /// </summary>
    [Serializable]
    public class ScoreRecord
    {
        [Serializable]
        public class KillSoldier
        {
            public SkillNames SkillId;
            public string SoldierType;
            public int SoldierFaction;
            public int Count;
        }
        [Serializable]
        public class EasterEgg
        {
            public int EasterEggId;
            public int Count;
        }
        public List<Vector3Int> BuildTowers = new List<Vector3Int>();
        public int HireSoldierCount;
        public int Dispatch;
        public int NewSoldierTip;
        public int SellTower;
        public int BarracksMove;
        public int Kill_ZhuFuZhanShi;
        public int Kill_YiXingHuangHou;
        public List<KillSoldier> KillSoldiers = new List<KillSoldier>();
        public List<EasterEgg> EasterEggs = new List<EasterEgg>();

        #region 彩蛋
        /// <summary>
        /// Number of times the given easter egg has been counted, or 0 if it has never been
        /// recorded.
        /// </summary>
        internal int EasterEggGetCount(int id)
        {
            var egg = EasterEggs.Find(k => k.EasterEggId == id);
            if (egg == null)
            {
                return 0;
            }
            else
            {
                return egg.Count;
            }
        }
        /// <summary>
        /// Increments the count for an easter egg, creating its entry at 1 the first time, then
        /// broadcasts the whole list on the current world. The current world must be a BattleWorld,
        /// because the cast below relies on it.
        /// </summary>
        internal void EasterEggAdd(int id)
        {
            var egg = EasterEggs.Find(k => k.EasterEggId == id);
            if (egg == null)
            {
                egg = new EasterEgg() { EasterEggId = id, Count = 1 };
                EasterEggs.Add(egg);
            }
            else
            {
                egg.Count++;
            }
            (EVLARO.Play.WorldBase.Current as BattleWorld).Messenger.Broadcast(BattleWorldMsgID.EasterEgg, EasterEggs);
        }
        #endregion
        /// <summary>
        /// Counts a kill only when the dead soldier's Faction is Offensive and its death type is
        /// OtherKill or OtherKillNoCorpse. The count goes to the entry matching skill, soldier type
        /// and faction, which is created on first use.
        /// </summary>
        internal void Skillkill(SoldierDeathInfoComp kill, string soldierType, int faction)
        {
            var killSoldier = KillSoldiers.Find(k => k.SkillId == kill.KillSkill && soldierType == k.SoldierType && faction == k.SoldierFaction);
            if (kill.soldier.Faction == Faction.Offensive)
            {
                if (kill.Type == DeathType.OtherKill || kill.Type == DeathType.OtherKillNoCorpse)
                {
                    if (killSoldier == null)
                    {
                        killSoldier = new KillSoldier() { SkillId = kill.KillSkill, SoldierType = soldierType, SoldierFaction = faction };
                        KillSoldiers.Add(killSoldier);
                    }
                    killSoldier.Count++;
                }
            }
        }

        /// <summary>
        /// Increments the build count for a tower type and level, or appends a new entry with a
        /// count of 1.
        /// </summary>
        internal void BuildTower(TowerType targetType, int targetLevel)
        {
            int count = BuildTowers.Count;
            for (int i = 0; i < count; i++)
            {
                var v = BuildTowers[i];
                if (v.x == (int)targetType && v.y == targetLevel)
                {
                    // Vector3Int is a struct, so v is a copy; writing it back into the list is
                    // what stores the increment.
                    v.z++;
                    BuildTowers[i] = v;
                    return;
                }
            }
            BuildTowers.Add(new Vector3Int((int)targetType, targetLevel, 1));
        }
    }

    [Serializable]
    public class GuideRecord
    {
        public bool NewRecord =true;
    }

    /// <summary>
    /// 所有游戏记录的总存储位置
    /// </summary>
    [Serializable]
    public class GameRecordDatas
    {
        /// <summary>
        /// One GameRecordData per save slot.
        /// </summary>
        public List<GameRecordData> Records;
        //语言 0123中日英法
        public int LanguageIndex;
        //音量
        public float MusicVolume = 0.4f;
        public float SoundVolume = 0.4f;
        /// <summary>
        /// 记录的创建时间点，DateTime的Ticks
        /// </summary>
        public long CreateTimeTick;
        /// <summary>
        /// 具体的时间格式，此变量手动赋值，不进行序列化
        /// </summary>
        public DateTime CreateTime;

        /// <summary>
        /// The loaded save set shared by the whole game. Save writes whatever it holds, so
        /// LoadLocalData must run first.
        /// </summary>
        public static GameRecordDatas RecordDatas;
        /// <summary>
        /// Pretty-printed JSON of all slots and settings.
        /// </summary>
        public string Encode()
        {
            return JsonUtility.ToJson(this, true);
        }
        public static string Path { get => System.IO.Path.Combine(Application.persistentDataPath, "gamerecords.json"); }
        /// <summary>
        /// Returns null instead of throwing when the JSON cannot be parsed; the exception is only
        /// logged.
        /// </summary>
        public static GameRecordDatas Decode(string json)
        {
            GameRecordDatas result = null;
            try
            {
                result = JsonUtility.FromJson<GameRecordDatas>(json);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            return result;
        }

        /// <summary>
        /// Rewrites the whole file from RecordDatas; a change to any slot is persisted only through
        /// this call.
        /// </summary>
        public static void Save()
        {
            System.IO.File.WriteAllText(Path, RecordDatas.Encode());
        }

        /// <summary>
        /// Loads the save file if it exists. CreateTime is not stored, so it is rebuilt from
        /// CreateTimeTick. If the file is missing or unparsable and RecordDatas is still null, a
        /// fresh empty set stamped with the current time is created instead.
        /// </summary>
        public static void LoadLocalData()
        {
            if (System.IO.File.Exists(Path))
            {
                RecordDatas = GameRecordDatas.Decode(System.IO.File.ReadAllText(Path));
                if (RecordDatas != null)
                {
                    RecordDatas.CreateTime = new DateTime(RecordDatas.CreateTimeTick);
                }
            }
            if (RecordDatas == null)
            {
                RecordDatas = new GameRecordDatas() { Records = new List<GameRecordData>() };
                RecordDatas.CreateTimeTick = DateTime.Now.Ticks;
                RecordDatas.CreateTime = DateTime.Now;
            }
        }
    }
}
