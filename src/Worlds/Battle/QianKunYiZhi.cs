/*
 * Ranged skill that turns toward the target, plays one of two animation variants and prepares
 * parabolic attack data, then fires the bullet on the SkillAttack frame event. The lifecycle
 * finishes when the animation completes. Before each hit it adds a random amount within the
 * soldier's near-attack power, scaled by a resistance factor. On a kill it lets ShengCaiYouDao
 * roll for gold when that skill is present.
 */
using EVLARO.Core;
using Spine;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Worlds.Battle
{
    /// <summary>
    /// 【曳斩】
    /// </summary>
    public class QianKunYiZhi : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
        }

        public override void LogicRun()
        {
            if (_body.transform.position.x > Target.transform.position.x)
            {
                _body.SpineController.Graphic.Skeleton.ScaleX = -1;
                _body.SpineController.CurrentAnimFlip = true;
            }
            else
            {
                _body.SpineController.Graphic.Skeleton.ScaleX = 1;
                _body.SpineController.CurrentAnimFlip = false;
            }

            _body.SpineController.OnFrameEvent = onFrameEvent;
            // num is 1 or 2, because the integer overload excludes the upper bound.
            int num = Random.Range(1, 3);
            var te = _body.SpineController.Graphic.AnimationState.SetAnimation(0, $"1083_{num}/1083_{num}", false);
            SetAttackData(BallisticType.Parabola);
            MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Skill1083_1");
            // Finishing is tied to animation completion, not to the frame event.
            te.Complete += Anima_End;
        }

        private void Anima_End(TrackEntry trackEntry)
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }


        public override void OnAttackOtherDeath(BulletAttackData attackData)
        {
            base.OnAttackOtherDeath(attackData);
            SkillComp comp = _body.skillManager.Get(SkillNames.ShengCaiYouDao);
            if (comp != null)
            {
                (comp as ShengCaiYouDao).GetProBabilityGold(attackData.Target);
            }

        }

        public override void BeforeAttackOther(BulletAttackData attackData)
        {
            base.BeforeAttackOther(_attackData); //父类调用，让子类完成在攻击前要做的动作
            // This is the float overload, so the value falls between NearAttackPower.x and .y; for
            // example, (10, 20) adds a value from 10 to 20.
            _attackData.Hurt += Random.Range(_body.NearAttackPower.x, _body.NearAttackPower.y);
            _attackData.Hurt *= GetHurtEnd();
        }

        private float GetHurtEnd()
        {
            if (_attackData.Target != null)
            {
                // Taking the ceiling of a value between 0 and 1 gives a factor of 1 or 0.
                // Resistance 0.3 with Vulnerable 0 gives ceil(0.7) = 1; only Resistance minus
                // Vulnerable of at least 1 gives 0.
                return Mathf.CeilToInt(1 - Mathf.Clamp01(_attackData.Target.Resistance -  _attackData.Target.Vulnerable));
            }
            return 1;
        }

        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                _attackData.CreateBullet(null, false, null, true);
                // skillCasted is raised only once the bullet is out.
                skillCasted = true;
            }
        }
    }
}
