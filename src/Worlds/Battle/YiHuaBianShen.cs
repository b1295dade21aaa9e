/*
 * Runs a transformation skill that must be cast by hand: AutoRun is off, and CastSkill is the only
 * entry point. IsCast limits it to one cast per instance. A cast chains the Ready, Charge, Cast
 * and Finish animations. On the SkillAttack frame during Cast, the body transforms into the Call
 * of the first call config. After Finish, the lifecycle is set to Finish.
 */
using UnityEngine;
using EVLARO.Core;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    public class YiHuaBianShen : DirectedSkillComp
    {
        /// <summary>
        /// 一画变身是否已经释放过了，每次战斗只能释放一遍
        /// </summary>
        private bool IsCast;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = false; //自动释放开关
        }

        /// <summary>
        /// 手动释放技能
        /// </summary>
        public void CastSkill()
        {
            if (IsCast)
            {
                return;
            }

            // The flag is set before anything else, so a second call during the animations returns
            // at once.
            IsCast = true;

            TriggerSoldierLifeCycle(SoldierLifeCycle.None);

            _body.skillManager.CurrentSkill = this;
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        private void Cast(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
            // The handler is added with += rather than assigned, so other subscribers to
            // OnFrameEvent keep receiving events.
            _body.SpineController.OnFrameEvent += onFrameEvent;
        }

        private void onFrameEvent(SpineAnimFrameEventName eventName, SkillNames skillId)
        {
            if (eventName == SpineAnimFrameEventName.SkillAttack)
            {
                _body.Deformation(SkillConfig.GetCallConfig(0).Call);
            }
        }

        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, onAnimPlayEnd);
        }

        private void onAnimPlayEnd(SoldierAnimState obj)
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}
