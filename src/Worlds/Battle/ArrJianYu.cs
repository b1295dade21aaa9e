/*
 * Plays the ready, charge, cast and finish animations in sequence. Only at the finish step does it
 * build target-point attack data and launch the bullet.
 */
using EVLARO.Core;

namespace Worlds.Battle
{
    public class ArrJianYu : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
            // The voice clip plays only while Level is below 2.
            if (Level < 2)
            {
                MonoSingleton<AudioManagerSource>.I.PlayAsync(string.Format("VO_Skill{0}_01",(int) ID));
            }
        }

        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }
		
        void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        void Cast(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
        }

        void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish);
            // SetAttackData runs just before CreateBullet, so the bullet uses the target as it
            // stands at finish time.
            SetAttackData(BallisticType.TargetPoint);
            _attackData.CreateBullet(null, false, null, ReFindEnemy: true);
        }
    }
}
