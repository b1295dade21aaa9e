/*
 * Ranged directed skill that plays Ready, Charge and Cast, then at the start of Finish fires a
 * straight-line bullet and plays its sound.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class ShenHuo : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.TriggerOnMove = true;
            Data.AttackType = SkillAttackType.FarSkill;
        }

        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        private void Cast(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
        }

        private void Finish(SoldierAnimState state) 
        {
            // Firing here rather than in Cast means the shot comes only after the whole cast
            // animation has played.
            this.SetAttackData(BallisticType.Beline);
            _attackData.CreateBullet();

            AudioManagerSource.I.PlayAsync($"SFX_Skill{(int)ID}_01");
            PlayAnima(SoldierAnimState.DirectedSkill_Finish);
        }
    }
}
