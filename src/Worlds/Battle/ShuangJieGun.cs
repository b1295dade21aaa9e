/*
 * Adds a chance-based bonus to this soldier's common attacks. The bonus applies only when the
 * attack has a skill component, that component is a far or near common attack, and there is a
 * target.
 */
using UnityEngine;
using System;

namespace Worlds.Battle
{
    //  双截棍
    public class ShuangJieGun : DirectedSkillComp
    {
        public override void BeforeAttackOther(BulletAttackData attackData)
        {
            if (attackData.SkillComp == null)
            {
                return;
            }

            if (attackData.SkillComp.Data.AttackType != SkillAttackType.FarCommonAttack &&
                attackData.SkillComp.Data.AttackType != SkillAttackType.NearCommonAttack)
            {
                return;
            }

            if (attackData.Target == null)
            {
                return;
            }
            float probability = SkillConfig.Probability;

            // Example: with a Probability of 0.25, about one attack in four adds Damage1 to Hurt
            // and applies every configured buff to the target.
            if (UnityEngine.Random.Range(0, 1.0f) < probability)
            {
                // 添加伤害
                attackData.Hurt += SkillConfig.Damage1;
                var buffIds = SkillConfig.BuffId;
                foreach (int buffId in buffIds)
                {
                    attackData.Target.buffManager.AddFromSoldier(_body, this.ID, buffId);
                }
            }

            // The base hook is reached only by attacks that pass the three early checks.
            base.BeforeAttackOther(attackData);
        }
    }
}
