/*
 * Runs before this body attacks. When the attack comes from a skill typed as a far or near common
 * attack and has a target, every configured buff is added to that target, and then the base hook
 * runs. Every other case returns early and skips the base hook as well.
 */
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    public class ZhuFuYinJi : DirectedSkillComp
    {
        public override void BeforeAttackOther(BulletAttackData attackData)
        {
            if (attackData.SkillComp == null)
            {
                return;
            }

            if (attackData.SkillComp.Data.AttackType != SkillAttackType.FarCommonAttack && attackData.SkillComp.Data.AttackType != SkillAttackType.NearCommonAttack)
            {
                return;
            }

            if (attackData.Target == null)
            {
                return;
            }

            foreach (int buffId in SkillConfig.BuffId)
            {
                attackData.Target.buffManager.AddFromSoldier(_body, ID, buffId);
            }

            base.BeforeAttackOther(attackData);
        }
    }
}
