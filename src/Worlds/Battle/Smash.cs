/*
 * Close-range smash. It plays a sound on LogicRun and chains the Ready, Charge, Cast and Finish
 * animations. At Cast it hits the nearest enemy for Damage1 and applies the skill's buffs.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    // 碎袭
    public class Smash : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.NearSkill;
        }

        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
            ///播放语音
            AudioManagerSource.I.PlayAsync("SFX_Skill1058_01");
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        private void Cast(SoldierAnimState state)
        {
            // The Cast animation starts before the target check, so with no near enemy the
            // animation chain still reaches Finish and only the damage is skipped.
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
            _attackData.Target = _body.enemyComponent.GetNear();
            if (_attackData.Target == null)
            {
                return;
            }
            _attackData.SkillAttack(SkillConfig.Damage1, false, false);
            AddBuffFromSoldier(_attackData.Target);
        }
        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null);
        }
    }
}
