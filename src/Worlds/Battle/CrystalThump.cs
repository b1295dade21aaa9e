/*
 * Ranged directed skill that plays the Ready, Charge, Cast and Finish animations in sequence, each
 * started by the previous one's completion callback; it may trigger while moving.
 */
namespace Worlds.Battle
{
    /// <summary>
    /// 水晶基座
    /// </summary>
    public class CrystalThump : DirectedSkillComp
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

        //预备动画完成
        void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        //抬起动画完成
        void Cast(SoldierAnimState state)
        {
            // The bullet is created at the start of Cast with TargetPoint ballistics, before the
            // cast animation plays, rather than on a frame event.
            SetAttackData(Worlds.Battle.BallisticType.TargetPoint);
            _attackData.CreateBullet(null);
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
        }

        //技能完成
        void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish);
        }
    }
}
