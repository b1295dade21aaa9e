/*
 * A far skill that plays Ready, Charge, Cast and Finish in sequence. On the Cast animation's
 * SkillAttack frame event it fires a parabolic bullet from newly built attack data. Its end-point
 * override shifts the landing point by the target's attacked offset.
 */
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 109 头晕-技能-天龙
    /// </summary>
    public class TianLongVertigo:DirectedSkillComp
    {
        /// <summary>
        /// 重设配置
        /// </summary>
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.AttackType = SkillAttackType.FarSkill;
        }

        /// <summary>
        /// 开始释放技能
        /// </summary>
        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        /// <summary>
        /// 蓄力状态
        /// </summary>
        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        /// <summary>
        /// 动作效果
        /// </summary>
        private void Cast(SoldierAnimState state)
        {
            // The handler is set just before the Cast animation so that the SkillAttack frame of
            // that clip fires the bullet.
            _body.SpineController.OnFrameEvent = OnFrameEvent;
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
        }

        /// <summary>
        /// 帧事件
        /// </summary>
        private void OnFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                // Attack ignores the state argument it is given.
                Attack(SoldierAnimState.AttackThrow);
            }
        }

        /// <summary>
        /// 攻击
        /// </summary>
        private void Attack(SoldierAnimState state)
        {
            SetAttackData(BallisticType.Parabola);

            // If _attackData is null after SetAttackData, no bullet is fired.
            if (_attackData == null)
            {
                return;
            }

            _attackData.CreateBullet();
        }

        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null);
        }

        public override Vector3 GetEndPos(SoldierBase tar, ref float moveTime, out float gravity)
        {
            // Subtracting GetAttackedLocalPos removes the target's hit-point offset. If the base
            // returns (5,3,0) and the offset is (0,1,0), the bullet aims at (5,2,0).
            return base.GetEndPos(tar, ref moveTime, out gravity) - tar.GetAttackedLocalPos();
        }
    }
}
