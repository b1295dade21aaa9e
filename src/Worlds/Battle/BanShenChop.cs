/*
 * A melee skill that plays Ready, Charge, Cast and Finish, each stage starting the next from its
 * end callback. It deals Damage1 to the current target once, as the Cast stage begins.
 */
using UnityEngine;

namespace Worlds.Battle
{
    public class BanShenChop : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.NearSkill;
        }

        public override void LogicRun()
        {
            // Refreshes the target's attacked position before the chain starts.
            GetTargetAttackedPos();

            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge, true, false));
        }

        void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast, false, false));
        }

        void Cast(SoldierAnimState state)
        {
            castSkill();
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, OnAnimPlayEnd, false, false));
        }

        void castSkill()
        {
            SetAttackData(BallisticType.None);
            // With no target no damage is dealt, but the Cast animation still plays.
            if (_attackData?.Target == null)
            {
                return;
            }
            _attackData?.SkillAttack(SkillConfig.Damage1, true, false, true);
        }

        private void OnAnimPlayEnd(SoldierAnimState obj)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null, false, false));
        }
    }
}
