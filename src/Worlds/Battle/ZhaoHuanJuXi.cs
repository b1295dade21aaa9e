/*
 * Runs a summon skill that may fire while moving or with no enemy present. It chains its Ready,
 * Charge, Cast and Finish animations. On reaching Cast, it creates bullet attack data with no
 * ballistic path and spawns the bullet. StartPos places that bullet at the body's local position.
 */
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    public class ZhaoHuanJuXi : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.TriggerOnMove = true;
            Data.TriggerOnNoEnemy = true;
            Data.AttackType = SkillAttackType.Summon; // 攻击类型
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
            // Attack data may be null, in which case no bullet is spawned but the animations still
            // run.
            var atker = CreateBulletAttackData(BallisticType.None);
            atker?.CreateBullet();
        }

        public override Vector3 StartPos(BulletAttackData atkData)
        {
            return _body.LocalPos;
        }

        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null);
        }
    }
}
