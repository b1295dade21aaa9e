/*
 * Builds a battle-time snapshot of bonuses from the player's talent levels and equipped wares,
 * then applies parts of it to soldiers and terrain. The constructor walks each talent up to its
 * chosen level, capped by lockLV, and splits every data string on '|'. A string whose leading code
 * is a TalentType goes to addTalentBuff; codes 1 to 4 instead store a per-level list of buff IDs
 * for one tower kind. Equipment strings then go to addTalentBuff directly. addTalentBuff sums some
 * fields, overwrites others, sets flags and appends to lists, so the order of talents first and
 * equipment second decides which overwrite sticks. HeroAddTalentBuff, InitLandmine and
 * SoldierAddTalentBuff only read the stored values, pushing buff IDs into a soldier's buffManager
 * or toggling landmines.
 */
using System.Collections.Generic;
using UnityEngine;
using EVLARO.Core;
using Worlds.Battle;

namespace Worlds.GameMap
{
    public class BattleTalentConfig
    {
        /// <summary>
        /// 这个值是一个判断值,对应的字段不会去修改Buff表而是做出特殊反应
        /// </summary>
        public const int MAX_BUFF_ID = 99999999;

        #region Archer弓箭台 抛物线 减速 晕眩 2阶/3阶
        /// <summary>
        /// One inner list per talent entry with leading code 1. Each list holds buff IDs by tower
        /// level, read at position towerLevel-1 in SoldierAddTalentBuff.
        /// </summary>
        public List<List<int>> ArcherTowerBuffs = new List<List<int>>();
        #endregion

        #region Barracks兵营 小怪,游侠 兵源/区域范围/复活时间/复活数量 2阶/3阶
        /// <summary>
        /// 治疗速度,共用
        /// </summary>
        public float BarracksHPHPRecovery;
        /// <summary>
        /// Same per-level layout as ArcherTowerBuffs, filled from entries with code 2.
        /// </summary>
        public List<List<int>> BarracksTowerBuffs = new List<List<int>>();
        /// <summary>
        /// 攻击范围
        /// </summary>
        public float BarracksTowerRange;
        /// <summary>
        /// 重生时间
        /// </summary>
        public float BarracksTowerRebirthTime;
        #endregion

        #region Caster法师塔 攻速
        /// <summary>
        /// Per-level buff lists filled from entries with code 3.
        /// </summary>
        public List<List<int>> CasterTowerBuffs = new List<List<int>>();
        /// <summary>
        /// Assigned rather than summed, so the last entry applied wins.
        /// </summary>
        public float CasterTowerCountPower;
        public float CasterTowerResistanceImmunity;


        /// <summary>
        /// 虚弱，中毒，流放，免疫+0.1，晕眩+0.5，死亡射线+0.1
        /// 法师塔闪电连接次数增加5
        /// </summary>
        public float CasterTowerCountShanDianPower;
        #endregion

        #region Artillery炮塔 减速
        /// <summary>
        /// Per-level buff lists filled from entries with code 4.
        /// </summary>
        public List<List<int>> ArtilleryTowerBuffs = new List<List<int>>();
        #endregion

        #region Talent
        /// <summary>
        /// Four slots written by a 1-based slot number taken from the data string; slots never
        /// written stay 0.
        /// </summary>
        public float[] TowerBuildPrice = new float[4];
        /// <summary>
        /// 弓箭二阶 double hit
        /// </summary>
        public float Skill_ArcherTwoArrow;
        /// <summary>
        /// 节流 输出伤害衰减 Lv/MaxLV * value
        /// </summary>
        public float Skill_ArtilleryAttackAttenuation;
        public float ArtilleryTowerDizziness;
        /// <summary>
        /// 雷神锤
        /// </summary>
        public float Skill_LightningCD;
        /// <summary>
        /// Each entry adds one value to both x and y, so within this class the two components stay
        /// equal.
        /// </summary>
        public Vector2 Skill_LightningPower;
        public int Skill_LightningCount;
        public float Skill_LightningRange;
        /// <summary>
        /// 雷神锤的扩散
        /// </summary>
        public int Skill_LightningAttackCount;
        public float Skill_LightningCombustion;
        public Vector2 Skill_LightningCombustionPower;

        /// <summary>
        /// Only ever set to true, by the Xiaofuning case, and the private setter keeps other
        /// classes from changing it.
        /// </summary>
        public bool Xiaofuning { get; private set; }
        public bool AddThirdlyHuWei;
        //英雄被击杀记录buff
        public List<int> HeroBuff = new List<int>();
        public Vector2 HeroDeathCD;
        public bool AddYuanBing;
        //法师杀人CD减Xs
        public Vector3 CasterKillSubCD;
        //法师杀戮记录种buff
        public List<int> CasterKillAddBuff = new List<int>();
        //地雷类放塔
        public bool Landmine;
        //弓箭塔降低多少甲
        public int ArcherTowerSubArmorBuff;
        //buff给兵源
        public List<int> YuanBingBuff = new List<int>();
        //兵源CD减少
        public float YuanBingCD;
        public float DispatchBounty;
        ///兵源替换
        public string[] YuanBing;
        ///战役增加血量
        public float BattleSceneHP;
        //战役增加金币
        public float BattleSceneGold;
        //八神圣剑x，y，z复活时间
        public Vector3 Hero_BanShenShengJian;
        ///战役增加赏金
        public Vector2 BattleSceneBount;
    
        /// <summary>
        /// 雷灵珠等级增加
        /// </summary>
        public float LeiLingZhu_Exp;
        /// <summary>
        /// 赏金增加x%
        /// </summary>
        public float LeiLingZhu_Bounty;
        /// <summary>
        /// 英雄经验增加
        /// </summary>
        public float Hero_Exp;
        public Vector2 HeroGraveCD;
        public List<int> HeroAttackBuff = new List<int>();
        /// <summary>
        /// Replaced as a whole by the last Shengsitianping entry, and null until one arrives.
        /// </summary>
        public float[] Shengsitianping;
        /// <summary>
        /// Appended once per entry, so a skill granted twice appears twice.
        /// </summary>
        public List<SkillNames> HeroSkills = new List<SkillNames>();
        public Vector2 YunChaoChe;
        //打击速度增加，打击伤害增加，英雄生存能力
        public Vector3 Gaqiusha;

        //治疗强度、击杀治疗、低血治疗
        public Vector4 QueenHeart;
        public float ArtilleryDouble;

        public float HeroDeathCD2;
        public Vector2 ShengJiaChongBiaoBen;
        public int[] ShengJiaChongBiaoBenBuffs;
        public Vector2 PlayerHeroSkillCD;
        /// <summary>
        /// Buff IDs given to soldiers of both Barracks and Mercenary towers.
        /// </summary>
        public List<int> YuanBing_BingYingBuff = new List<int>();
        #endregion

        /// <summary>
        /// buff 来自天赋和装备
        /// </summary>
        public BattleTalentConfig(int[] talent, int lockLV, TalentConfig[] talentConfigs,int[] equipment,Dictionary<int,WaresConfig> waresConfigs)
        {
            // talent[i] is the chosen level of talent ID i+1. Example: talent = {2, 0, 3} with
            // lockLV = 2 applies ID 1 levels 1 and 2, skips ID 2, and applies ID 3 levels 1 and 2
            // only, because lockLV caps it.
            for (int i = 0; i < talent.Length; i++)
            {
                var id = i + 1;
                for (int j = 0; j < talent[i] && j < lockLV; j++)
                {
                    var index = j + 1;
                    // Every level up to the chosen one is applied, not only the top one, so the
                    // bonuses of lower levels stack with those of higher ones.
                    var talentConfig = System.Array.Find(talentConfigs, t => t.ID == id && t.Index == index);
                    // A row with no data strings adds nothing.
                    if (talentConfig.Data == null) continue;
                    foreach (var item in talentConfig.Data)
                    {
                        // An entry is a leading code followed by values, such as 1|101|102|103.
                        var buffs = item.Split('|');
                        int order_bool;
                        //判断是否这个值从原始天赋树修改的
                        if (int.TryParse(buffs[0], out order_bool) && order_bool > MAX_BUFF_ID)
                        {
                            // Codes above MAX_BUFF_ID are TalentType values and go to the
                            // field-setting switch; codes at or below it pick a tower kind below.
                            addTalentBuff((TalentType)order_bool, buffs);
                        }
                        else
                        {
                            // Codes other than 1 to 4 match no case and are dropped.
                            int order = buffs[0].ToInt32();
                            switch (order)
                            {
                                #region Archer弓箭台 抛物线 减速 晕眩 2阶/3阶
                                case 1:
                                    {
                                        var _buffs = new List<int>();
                                        // Example: 1|101|102|103 becomes [101, 102, 103] in
                                        // ArcherTowerBuffs, the buffs for tower levels 1, 2 and 3.
                                        for (int k = 1; k < buffs.Length; k++)
                                        {
                                            _buffs.Add(buffs[k].ToInt32());
                                        }
                                        ArcherTowerBuffs.Add(_buffs);
                                    }
                                    break;
                                #endregion
                                #region Barracks兵营 小怪,游侠 兵源/区域范围/复活时间/复活数量 2阶/3阶
                                case 2:
                                    {
                                        var _buffs = new List<int>();
                                        for (int k = 1; k < buffs.Length; k++)
                                        {
                                            _buffs.Add(buffs[k].ToInt32());
                                            
                                        }
                                        BarracksTowerBuffs.Add(_buffs);
                                    }
                                    break;
                                #endregion
                                #region Caster法师塔 攻速 
                                case 3:
                                    {
                                        var _buffs = new List<int>();
                                        for (int k = 1; k < buffs.Length; k++)
                                        {
                                            _buffs.Add(buffs[k].ToInt32());
                                            
                                        }
                                        CasterTowerBuffs.Add(_buffs);
                                    }
                                    break;
                                #endregion
                                #region Artillery炮塔 减速 
                                case 4:
                                    {
                                        var _buffs = new List<int>();
                                        for (int k = 1; k < buffs.Length; k++)
                                        {
                                            _buffs.Add(buffs[k].ToInt32());
                                        }
                                        ArtilleryTowerBuffs.Add(_buffs);
                                    }
                                    break;
                                    #endregion
                            }
                        }
                    }
                }
            }
            //装备属性
            foreach (var item in equipment)
            {
                // 0 marks an empty equipment slot.
                if (item == 0) continue;
                // Every nonzero ID must be a key in waresConfigs, since the Dictionary indexer
                // throws KeyNotFoundException otherwise.
                var waresConfig = waresConfigs[item];
                if (waresConfig.Buffs == null) continue;
                foreach (var buffStr in waresConfig.Buffs)
                {
                    var buffs = buffStr.Split('|');
                    var order = buffs[0].ToInt32();
                    // Equipment codes skip the MAX_BUFF_ID test and always go to addTalentBuff.
                    // Because this runs after all talents, equipment wins on fields that
                    // addTalentBuff overwrites rather than sums.
                    addTalentBuff((TalentType)order, buffs);
                }
            }
        }

        /// <summary>
        /// arr still holds the type code at arr[0], and values start at arr[1]. Cases using +=
        /// stack across entries, cases using = keep the last entry, flags only turn on, and list
        /// cases append every value after the code.
        /// </summary>
        private void addTalentBuff(TalentType type, string[] arr)
        {
            switch (type)
            {
                #region 建造价格
                case TalentType.TowerBuildPrice:
                    // arr[1] is a 1-based slot, so an entry ending in |2|0.9 sets
                    // TowerBuildPrice[1] = 0.9. A slot outside 1 to 4 throws
                    // IndexOutOfRangeException.
                    TowerBuildPrice[arr[1].ToInt32() - 1] = arr[2].ToFloat();
                    break;
                #endregion
                #region 兵营治疗强度
                case TalentType.BarracksHPHPRecovery:
                    BarracksHPHPRecovery += arr[1].ToFloat();
                    break;
                #endregion
                #region 兵营攻击范围
                case TalentType.BarracksTowerRange:
                    BarracksTowerRange += arr[1].ToFloat();
                    break;
                #endregion
                #region 兵营复活时间
                case TalentType.BarracksTowerRebirth:
                    BarracksTowerRebirthTime += arr[1].ToFloat();
                    break;
                #endregion
                #region 法师负面cd
                case TalentType.CasterTowerCountPower:
                    // Plain assignment, unlike its neighbours, so a later entry replaces an
                    // earlier one.
                    CasterTowerCountPower = arr[1].ToFloat();
                    break;
                case TalentType.MagicResistanceImmunity:
                    CasterTowerResistanceImmunity += arr[1].ToFloat();
                    break;
                #endregion
                #region 弓箭塔2阶伤害概率
                case TalentType.Skill_ArcherTwoArrow:
                    Skill_ArcherTwoArrow += arr[1].ToFloat();
                    break;
                #endregion
                #region 炮弹衰减
                case TalentType.Skill_ArtilleryAttackAttenuation:
                    Skill_ArtilleryAttackAttenuation += arr[1].ToFloat();
                    break;
                #endregion
                #region 炮弹眩晕
                case TalentType.ArtilleryTowerDizziness:
                    ArtilleryTowerDizziness += arr[1].ToFloat();
                    break;
                #endregion
                #region 雷神锤
                case TalentType.Skill_LightningAttackCount:
                    Skill_LightningAttackCount += arr[1].ToInt32();
                    break;
                case TalentType.Skill_LightningCD:
                    Skill_LightningCD += arr[1].ToFloat();
                    break;
                case TalentType.Skill_LightningCombustion:
                    Skill_LightningCombustion += arr[1].ToFloat();
                    break;
                case TalentType.Skill_LightningCombustionPower:
                    // The single value arr[1] is added to both components, so two entries of 5
                    // give (10, 10).
                    Skill_LightningCombustionPower += new Vector2(arr[1].ToFloat(), arr[1].ToFloat());
                    break;
                case TalentType.Skill_LightningCount:
                    Skill_LightningCount += arr[1].ToInt32();
                    break;
                case TalentType.Skill_LightningPower:
                    Skill_LightningPower += new Vector2(arr[1].ToFloat(), arr[1].ToFloat());
                    break;
                case TalentType.Skill_LightningRange:
                    Skill_LightningRange += arr[1].ToFloat();
                    break;
                #endregion
                #region 第二个天赋树小富宁修改
                case TalentType.AddThirdlyHuWei:
                    AddThirdlyHuWei = true;
                    break;
                case TalentType.HeroBuff:
                    // Every token after the code is a buff ID, and repeats are kept.
                    for (int i = 1; i < arr.Length; i++)
                        HeroBuff.Add(arr[i].ToInt32());
                    break;
                case TalentType.HeroDeathCD:
                    HeroDeathCD = new Vector2(arr[1].ToFloat(), arr[2].ToFloat());
                    break;
                case TalentType.AddYuanBing:
                    AddYuanBing = true;
                    break;
                case TalentType.CasterKillAddBuff:
                    for (int i = 1; i < arr.Length; i++)
                        CasterKillAddBuff.Add(arr[i].ToInt32());
                    break;
                case TalentType.CasterKillSubCD:
                    // Built from two values, so z is always 0 here.
                    CasterKillSubCD = new Vector3(arr[1].ToFloat(), arr[2].ToFloat());
                    break;
                case TalentType.Landmine:
                    Landmine = true;
                    break;
                case TalentType.ArcherTowerSubArmorBuff:
                    // Assignment, so the last entry wins.
                    ArcherTowerSubArmorBuff = arr[1].ToInt32() ;
                    break;
                case TalentType.CasterTowerCountShanDianPower:
                    CasterTowerCountShanDianPower += arr[1].ToFloat();
                    break;
                case TalentType.YuanBingBuff:
                    for (int i = 1; i < arr.Length; i++)
                        YuanBingBuff.Add(arr[i].ToInt32());
                    break;
                case TalentType.YuanBingCD:
                    YuanBingCD += arr[1].ToFloat();
                    break;
                case TalentType.DispatchBounty:
                    DispatchBounty = arr[1].ToFloat();
                    break;
                case TalentType.YuanBingReplace:
                    // Replaces any earlier array with the tokens after the code, in order; an
                    // entry with two tokens after the code gives a two-element array.
                    YuanBing = new string[arr.Length - 1];
                    System.Array.Copy(arr, 1, YuanBing, 0, YuanBing.Length);
                    break;
                #endregion
                #region 城主天赋树
                case TalentType.BattleSceneHP:
                    BattleSceneHP += arr[1].ToFloat();
                    break;
                case TalentType.BattleSceneGold:
                    BattleSceneGold += arr[1].ToFloat();
                    break;
                case TalentType.Hero_BanShenShengJian:
                    Hero_BanShenShengJian = new Vector3(arr[1].ToFloat(), arr[2].ToFloat(), arr[3].ToFloat());
                    break;
                case TalentType.BattleSceneBount:
                    // Unlike HeroDeathCD and the other assigned vectors, this one accumulates,
                    // adding arr[1] to x and arr[2] to y.
                    BattleSceneBount += new Vector2(arr[1].ToFloat(), arr[2].ToFloat());
                    break;
                case TalentType.HeroAttackBuff:
                    for (int i = 1; i < arr.Length; i++)
                        HeroAttackBuff.Add(arr[i].ToInt32());
                    break;
                //雷灵珠等级增加
                case TalentType.LeiLingZhu_Exp:
                    LeiLingZhu_Exp += arr[1].ToFloat();
                    break;
                //赏金增加x%
                case TalentType.LeiLingZhu_Bounty:
                    LeiLingZhu_Bounty += arr[1].ToFloat();
                    break;
                //英雄获得经验增加x%
                case TalentType.Hero_Exp:
                    Hero_Exp += arr[1].ToFloat();
                    break;
                //英雄技能
                case TalentType.HeroSkill:
                    // ToEnum turns arr[1] into a SkillNames value, and each entry appends, so
                    // duplicates are kept.
                    HeroSkills.Add(arr[1].ToEnum<SkillNames>());
                    break;
                //圣殇,墓碑
                case TalentType.HeroGraveCD:
                    HeroGraveCD = new Vector2(arr[1].ToFloat(), arr[2].ToFloat());
                    break;
                //霸天
                case TalentType.Shengsitianping:
                    // All tokens after the code become floats in order, and a later entry replaces
                    // the whole array.
                    Shengsitianping = new float[arr.Length - 1];
                    for (int i = 1; i < arr.Length; i++)
                    {
                        Shengsitianping[i - 1] = arr[i].ToFloat();
                    }
                    break;
                //云叉车
                case TalentType.YunChaoChe:
                    YunChaoChe = new Vector2(arr[1].ToFloat(), arr[2].ToFloat());
                    break;
                case TalentType.Gaqiusha:
                    Gaqiusha = new Vector3(arr[1].ToFloat(), arr[2].ToFloat(), arr[3].ToFloat());
                    break;
                case TalentType.QueenHeart:
                    // Three values are read and w is always 0.
                    QueenHeart = new Vector4(arr[1].ToFloat(), arr[2].ToFloat(), arr[3].ToFloat(),0);
                    break;
                case TalentType.ArtilleryDouble:
                    ArtilleryDouble += arr[1].ToFloat();
                    break;
                case TalentType.Xiaofuning:
                    Xiaofuning = true;
                    break;
                case TalentType.HeroDeathCD2:
                    HeroDeathCD2 += arr[1].ToFloat();
                    break;
                case TalentType.ShengJiaChongBiaoBen:
                    // arr[1] sets x, with y fixed at 0, and every later token is a buff ID; an
                    // entry ending in |0.5|10|11 gives (0.5, 0) and buffs {10, 11}.
                    ShengJiaChongBiaoBen = new Vector2(arr[1].ToFloat(),0);
                    ShengJiaChongBiaoBenBuffs = new int[arr.Length - 2];
                    for (int i = 2; i < arr.Length; i++)
                        ShengJiaChongBiaoBenBuffs[i-2] = arr[i].ToInt32();
                    break;
                case TalentType.PlayerHeroSkillCD:
                    PlayerHeroSkillCD = new Vector2(arr[1].ToFloat(), arr[2].ToFloat());
                    break;
                case TalentType.YuanBing_BingYingBuff:
                    for (int i = 1; i < arr.Length; i++)
                        YuanBing_BingYingBuff.Add(arr[i].ToInt32());
                    break;
                // Types with no case here change nothing.
                default:
                    break;
                #endregion
            }
        }

        public void HeroAddTalentBuff(SoldierBase soldierBase)
        {
            // Adds every buff ID gathered from HeroBuff entries, in the order they were read.
            foreach (var item in HeroBuff)
                soldierBase.buffManager.AddFromTalent(item);
        }

        public void InitLandmine(TerrainComps terrainComps)
        {
            // With no landmine list on the map there is nothing to toggle.
            if (terrainComps.Landmines == null) return;
            foreach (var item in terrainComps.Landmines)
            {
                // Every landmine is shown or hidden by the flag, and Init runs only on shown ones,
                // so with the flag off they stay inactive and uninitialised.
                item.gameObject.SetActive(Landmine);
                if(Landmine)
                    item.Init();
            }
        }
        //初始化地图之前,选择部分buff复制到兵营/发射炮弹时执行
        public void SoldierAddTalentBuff(SoldierBase soldierBase,TowerType towerType,int towerLevel)
        {
            // Adds the buff for the current level and removes the previous level's buff. Traces:
            // level 1 gives index 0 and remove -1, so nothing is removed; level 2 gives 1 and 0;
            // level 4 gives 3 and 2; level 5 gives index 4 and remove 3, which becomes 2. Each
            // inner list needs at least towerLevel entries, because List indexing past the end
            // throws ArgumentOutOfRangeException.
            int index = towerLevel - 1;
            int remove = index - 1;
            if (remove == 3) remove = 2;

            switch (towerType)
            {
                case TowerType.Archer:
                    foreach (var item in ArcherTowerBuffs)
                    {
                        soldierBase.buffManager.AddFromTalent(item[index]);
                        if (remove != -1)
                            soldierBase.buffManager.Remove(item[remove]);
                    }
                    break;
                case TowerType.Barracks:
                    foreach (var item in BarracksTowerBuffs)
                    {
                        soldierBase.buffManager.AddFromTalent(item[index]);
                        if (remove != -1)
                            soldierBase.buffManager.Remove(item[remove]);
                    }
                    // Barracks soldiers also get every YuanBing_BingYingBuff ID, with no level
                    // selection or removal.
                    foreach (var item in YuanBing_BingYingBuff)
                    {
                        soldierBase.buffManager.AddFromTalent(item);
                    }
                    break;
                case TowerType.Caster:
                    foreach (var item in CasterTowerBuffs)
                    {
                        soldierBase.buffManager.AddFromTalent(item[index]);
                        if (remove != -1)
                            soldierBase.buffManager.Remove(item[remove]);
                    }
                    break;
                case TowerType.Artillery:
                    foreach (var item in ArtilleryTowerBuffs)
                    {
                        soldierBase.buffManager.AddFromTalent(item[index]);
                        if (remove != -1)
                            soldierBase.buffManager.Remove(item[remove]);
                    }
                    break;
                // Mercenary soldiers get only the YuanBing_BingYingBuff IDs.
                case TowerType.Mercenary:
                    foreach (var item in YuanBing_BingYingBuff)
                    {
                        soldierBase.buffManager.AddFromTalent(item);
                    }
                    break;
                // Other tower types get no talent buffs here.
                default:
                    break;
            }
        }
    }
}
