/*
 * A far skill, also allowed while moving, that plays Ready, Charge, Cast and Finish. It fires one
 * target-point bullet when Charge ends; if no attack data can be built at that moment, the skill
 * stops before Cast.
 */
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    public class BanShenGully : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
            Data.TriggerOnMove = true;
        }
        public override void LogicRun()
        {
            base.LogicRun();
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge, false, false));
            // Straight-line attack data is set right away, then rebuilt as TargetPoint in Cast;
            // the fired bullet uses the TargetPoint data.
            SetAttackData(BallisticType.Beline);
        }
        public void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast, false, false));
        }
        public void Cast(SoldierAnimState state)
        {
            //设置发射信息
            SetAttackData(BallisticType.TargetPoint);
            if (_attackData == null)
            {
                // Stopping here skips the Cast and Finish animations and the sound.
                StopSkill(false);
                return;
            }
            //发射
            _attackData.CreateBullet(ReFindEnemy: true);

            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish, false, false));
            // The cast sound is a fixed clip, not derived from the skill ID.
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1035_01");
        }
        public void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null, false, false));
        }
    }
}
