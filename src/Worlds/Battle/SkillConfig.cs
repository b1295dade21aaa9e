using EVLARO.Core;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Worlds.Battle
{
    [Serializable]
    public class SkillConfig : CsvParse
    {
        // id 和 level 构成 csv 表的主键 养成表做成 id_level 为 key 字典
        public SkillNames ID = SkillNames.Empty;
        public int Level = 0;
        // 技能编号,特效
        public int Order = 0;
        // 子弹飞行速度
        public float FlySpeed = 0;
        // 重力
        public Vector2 Gravity = Vector2.zero;
        // 弹道抛物线最高点时间
        public Vector2 BullentTime = Vector2.zero;
        // buffid
        public List<int> BuffId = new List<int>();
        // 特殊技能的移动触发类型
        public List<MovingType> MovingTypes = new List<MovingType>();
        // 概率 比如可以搞成有概率治疗boss
        public float Probability = 0;
        // 召唤 // 生成防御技能
        public List<string> Call = new List<string>();
        // 召唤 // 生成防御技能
        public List<int> CallNum = new List<int>();
        // 召唤间隔 // 单位时间 s
        public List<float> CallInterval = new List<float>();

        // 召唤 存活时间 // 生成防御技能
        public List<float> CallAlive = new List<float>();

        // CD
        public float Cd = 0;
        // 辅助技能收益持续时间
        public float KeepTime = 0;
        // 范围伤害的范围
        public float DamageRange = 0;
        // 禁言的召唤数量 // 攻击临近召唤物
        public int SilenceNum = 0;
        // 攻击目标
        public string TargetName = "";
        //技能描述
        public string SkillDes = "";
        // 范围伤害 min
        public float Damage1 = 0;
        // 范围伤害 max
        public float Damage2 = 0;
        // 暴击
        public float Crit = 0;
        // 攻击范围
        public float Range = 0;
        // 护甲
        public float Armor = 0;
        // 发射子弹
        public string BulletName = string.Empty;
        // 根据地形条件type触发技能
        public TerrainType[] ThrSkillTag;
        // 伤害类型
        public DamageType DamageType = 0;
        // 技能触发条件
        public float Life = 0;
        // 残骸名称 // 处决的尸体目标
        public string Corpse = "";
        // 穿透数量
        public int ProNum = 0;
        // 位移距离
        public float MoveDis = 0;
        // 死亡条件
        public int Death = 0;
        // 提示 出现时的语音提示
        public string Alert = "";
        // 是否属于玩家放的技能
        public bool PlayerCast = false;
        //技能icon
        public string Icon = "";
        //释放技能icon
        public string CastIcon = "";
        // 技能数据配置
        public override void Init(int i, string[] text, string[] header)
        {
            base.Init(i, text, header);
            // Some fields read columns with other names: TagMoveState feeds MovingTypes, SkillCD
            // feeds Cd, StateType feeds BuffId, and Probablily feeds Probability.
            ID = (SkillNames)ParseToInt("Id");
            Level = ParseToInt("Level");
            Order = ParseToInt("Order");
            // Items are appended to the list rather than replacing it, so Init expects a fresh
            // instance.
            foreach (var item in ParseToEnumList<MovingType>("TagMoveState"))
            {
                MovingTypes.Add((MovingType)item);
            }
            Call = ParseToStringList("Call");
            CallNum = ParseToIntList("CallNum");
            CallInterval = ParseToFloatList("CallInterval");
            CallAlive = ParseToFloatList("CallAlive");
            // 子弹飞行速度
            FlySpeed = ParseToFloat("FlySpeed");
            // 重力
            Gravity = ParseToVector2("Gravity");
            // 弹道抛物线最高点时间
            BullentTime = ParseToVector2("BullentTime");
            // 暴击
            Crit = ParseToFloat("Crit");
            // 攻击范围
            Range = ParseToFloat("Range");
            // 技能cd
            Cd = ParseToFloat("SkillCD");
            Damage1 = ParseToFloat("Damage1");
            Damage2 = ParseToFloat("Damage2");
            DamageRange = ParseToFloat("DamageRange");
            KeepTime = ParseToFloat("KeepTime");
            BuffId = ParseToIntList("StateType");
            var bulletName = ParseToString("BulletName");
            // An empty BulletName falls back to the skill ID's name.
            BulletName = string.IsNullOrEmpty(bulletName) ? ID.ToString() : bulletName;
            ThrSkillTag = ParseToEnums<TerrainType>("ThrSkillTag");
            // 禁言的召唤数量
            SilenceNum = ParseToInt("SilenceNum");
            TargetName = ParseToString("TargetName");
            SkillDes = ParseToString("SkillDes");
            DamageType = (DamageType)ParseToInt("DamageType");
            Life = ParseToFloat("Life");
            Corpse = ParseToString("Corpse");
            ProNum = ParseToInt("ProNum");
            Probability = ParseToFloat("Probablily");
            MoveDis = ParseToFloat("MoveDis");
            Death = ParseToInt("Death");
            Alert = ParseToString("Alert");
            // Any value above 0 counts as true.
            PlayerCast = ParseToInt("PlayerCast") > 0;
            Icon = ParseToString("Icon");
            CastIcon = ParseToString("CastIcon");
        }

        public static Dictionary<string, SkillConfig> ToDict(string csvText)
        {
            var list = CsvParse.ToStringList(csvText);
            Dictionary<string, SkillConfig> dict = new Dictionary<string, SkillConfig>();
            // Fewer than two lines yields an empty dictionary. With up to four lines the loop
            // below also adds nothing.
            if (list.Count < 2)
            {
                return dict;
            }
            for (int i = 4; i < list.Count; i++)
            {
                SkillConfig config = new SkillConfig();
                try
                {
                    config.Init(i, list[i], list[1]);
                }
                catch (Exception e)
                {
                    Debug.LogError($"技能配置表数据解析出错,行数:{i}, {e}");
                    continue;
                }
                if (config.ID == SkillNames.Empty)
                {
                    // 没填id不添加 例如注释列
                    continue;
                }
                var key = GlobalConfig.GetSkillConfigKey(config.ID, config.Level);
                // The first row with a given key wins, and later duplicates are only logged.
                if (dict.ContainsKey(key))
                {
                    // 有重复行
                    Debug.LogError($"技能配置表中有重复行,行数:{i}, id:{config.ID}, level:{config.Level}, key:{key}");
                    continue;
                }
                dict.Add(key, config);
            }

            return dict;
        }
        // 缓存
        private Dictionary<int, CallConfig> callConfigDict = new Dictionary<int, CallConfig>();
        // 获取召唤配置
        public CallConfig GetCallConfig(int idx)
        {
            // Results are cached per index, so later changes to the Call lists are not reflected
            // for an index already requested.
            if (callConfigDict.ContainsKey(idx))
            {
                return callConfigDict[idx];
            }
            CallConfig callConfig = new CallConfig();
            // Each list is checked on its own, so a short list leaves its field at the default.
            // For example, with two Call entries but one CallNum, index 1 gets Call[1] and a
            // default CallNum.
            if (Call.Count > idx)
            {
                callConfig.Call = Call[idx];
            }
            if (CallNum.Count > idx)
            {
                callConfig.CallNum = CallNum[idx];
            }
            if (CallInterval.Count > idx)
            {
                callConfig.CallInterval = CallInterval[idx];
            }
            if (CallAlive.Count > idx)
            {
                callConfig.CallAlive = CallAlive[idx];
            }
            callConfigDict[idx] = callConfig;
            return callConfig;
        }
    }
}
