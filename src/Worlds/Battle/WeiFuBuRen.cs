/*
 * Adds the configured buffs to a soldier, with a chance that grows with current gold. Callers
 * invoke AddSoldierBuffs directly, because the skill never runs automatically.
 */
using Spine;
using EVLARO.Core;
using Spine.Unity;
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 【韦氏】
    /// 有几率对生命等级低于10的敌人附加技能buff（几率与金钱数值挂钩，金越多几率越大）
    /// </summary>
    public class WeiFuBuRen : SkillComp
    {
        private PRDRandom PRDRandom = new PRDRandom();
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.None;
            Data.AutoRun = false;
        }
        
        public void AddSoldierBuffs(SoldierBase soldier)
        {
            // One roll covers all the buffs: on success, every BuffId is added, provided the
            // soldier's LifeLevel is below 10.
            if (PRDRandom.MathRandom(ComputeProbability(),""))
            {
                for (int i = 0; i < SkillConfig.BuffId.Count; i++)
                {
                    if (soldier.Config.LifeLevel < 10)
                    {
                        soldier.buffManager.AddFromSoldier(_body, SkillNames.WeiFuBuRen, SkillConfig.BuffId[i]);
                    }
                }
            }
        }

        /// <summary>
        /// 根据函数D=B/(B+x),P=(1-D)^c计算触发概率
        /// x为当前金币数量，B为Damage1
        /// P为触发概率，c为触发指数Damage2
        /// </summary>
        private float ComputeProbability()
        {
            // For example, with Damage1 100 and Damage2 2, 100 gold gives (1 - 0.5)^2 = 0.25, 300
            // gold gives 0.75^2 = 0.5625, and 0 gold gives 0.
            return Mathf.Pow(1 - SkillConfig.Damage1 / (SkillConfig.Damage1 + _world.Part<DataManager>().Gold), SkillConfig.Damage2);
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
        }
    }

}
