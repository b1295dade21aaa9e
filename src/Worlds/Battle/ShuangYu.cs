/*
 * Self-rescue skill: when health drops low, it applies its buffs to its own soldier at once and
 * stops, without playing any animation.
 */
using UnityEngine;     

namespace Worlds.Battle
{
    // 雙羽 残血救人技能
    public class ShuangYu : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.TriggerOnMove = true;
            Data.TriggerOnNoEnemy = true;
            Data.AttackType = SkillAttackType.Summon;
            Data.Order = 11;

            // 最后一次的执行时间
            LastRunAt = -10000f;

        }

        public override void LogicRun()
        {
            foreach (int idBuff in SkillConfig.BuffId)
            {
                _body.buffManager.AddFromSoldier(_body, ID, idBuff);
            }

            StopSkill();
        }

        // 满足释放条件
        public override bool CanRun()
        {
            // Damage1 is used here as a health-fraction threshold. Example: with HP 30, MaxHP 100
            // and Damage1 0.4, the ratio is 0.3, which is below 0.4, so the skill can run.
            return _body.HP / _body.MaxHP < SkillConfig.Damage1;
        }
    }
}
