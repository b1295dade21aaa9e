/*
 * A far skill that plays Ready, Cast and Finish. On the Cast animation's SkillAttack frame event
 * it fires a straight-line bullet and, if the target is still alive, also applies Damage1 to it
 * directly.
 */
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 106 风刃
    /// </summary>
    public class WindBlade : DirectedSkillComp
    {
        /// <summary>
        /// 重设配置
        /// </summary>
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.TriggerOnMove = true;

            Data.AttackType = SkillAttackType.FarSkill;
        }

        /// <summary>
        /// 开始释放技能
        /// </summary>
        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Cast));
        }

        /// <summary>
        /// 动作效果
        /// </summary>
        private void Cast(SoldierAnimState state)
        {
            SetAttackData(BallisticType.Beline);

            // The frame handler is registered only for a living target. If the target is missing
            // or dead at Cast, no frame handler is set here.
            if (_attackData.Target != null && !_attackData.Target.IsDeath)
            {
                _body.SpineController.OnFrameEvent = onFrameEvent;
            }

            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
        }

        private void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null));
        }

        /// <summary>
        /// 帧事件
        /// </summary>
        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                // The bullet is created before the alive check, so if the target dies between Cast
                // and the frame event, a bullet is still fired and only the direct damage is
                // skipped.
                _attackData.CreateBullet();

                if (_attackData.Target == null || _attackData.Target.IsDeath)
                {
                    return;
                }

                _attackData.SkillAttack(SkillConfig.Damage1);
            }
        }
    }
}
