/*
 * Near-range skill that chains the Ready, Charge, Cast and Finish animations through Next
 * coroutines. When the Cast step starts with a target present, it makes SkillConfig.KeepTime
 * straight-line general attacks on that target at once.
 */
using EVLARO.Core;
using Spine;
using Spine.Unity;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = System.Random;

namespace Worlds.Battle
{
    /// <summary>
    /// 【具象之弩】
    /// </summary>
    public class JuXiangZhiNu : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.NearSkill;
        }


        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast, false));
        }

        private void Cast(SoldierAnimState state)
        {
            if (Target != null)
            {
                // KeepTime serves as the hit count here; for example, 3 gives three general
                // attacks within the same step.
                for (int i = 0; i < SkillConfig.KeepTime; i++)
                {
                    var bullet = CreateBulletAttackData(BallisticType.Beline, Target, 0, true, false);
                    // A null from CreateBulletAttackData skips that hit without ending the loop.
                    bullet?.GeneralAttack();
                }
            }
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish, false));
        }

        private void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null, false));
        }
    }
}
