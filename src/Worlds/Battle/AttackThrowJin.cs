/*
 * Runs a soldier's ranged throwing attack. LogicRun turns the soldier toward the target, plays one
 * of two throw animations sped up to fit the far-attack interval, and prepares parabolic attack
 * data; the animation's frame event then spawns the bullet and finishes the lifecycle. It also
 * reads sibling skills from the same skill manager: on a kill it asks ShengCaiYouDao for gold, and
 * on a level change it picks the bullet name by whether SuiJiaAnJin is present.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using EVLARO.Core;
using Random = UnityEngine.Random;

namespace Worlds.Battle
{
    public class AttackThrowJin : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarCommonAttack;
            // Offensive-faction soldiers may also fire this attack while moving.
            if (_body.Faction == Faction.Offensive)
            {
                Data.TriggerOnMove = true;
            }
        }

        /// <summary>
        /// The throw is unavailable whenever the enemy component reports a near attack.
        /// </summary>
        private bool active
        {
            get
            {
                if (_body.enemyComponent.IsInNearAttack)
                {
                    return false;
                }

                return true;
            }
        }

        public override bool IsActive()
        {
            if (!base.IsActive())
            {
                return false;
            }

            return active;
        }

        public override void LogicRun()
        {
            // The assignment replaces any frame-event handler left by another skill, so only this
            // attack reacts to the events of the coming animation.
            _body.SpineController.OnFrameEvent = onFrameEvent;

            // Flips the skeleton to face the target: a target to the left gives ScaleX -1 and a
            // flipped animation.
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

            // The integer overload excludes the upper bound, so num is 1 or 2, which selects
            // AttackThrow1_S or AttackThrow2_S.
            int num = Random.Range(1, 3);
            TrackEntry te = _body.SpineController.Graphic.AnimationState.SetAnimation(0, $"General/AttackThrow{num}_S", false);
            float scale = 1;
            float duration = _body.FarAttackSpeed;
            // Only clips longer than the attack interval are sped up. For example, a 1.2 s clip
            // with FarAttackSpeed 0.8 gets TimeScale 1.5 and ends in 0.8 s, while shorter clips
            // keep TimeScale 1.
            if (te.Animation.Duration > duration)
            {
                scale = te.Animation.Duration / duration;
            }

            te.TimeScale = scale;
            SetAttackData(BallisticType.Parabola);
        }

        public override void OnAttackOtherDeath(BulletAttackData attackData)
        {
            base.OnAttackOtherDeath(attackData);
            SkillComp comp = _body.skillManager.Get(SkillNames.ShengCaiYouDao);
            if (comp != null)
            {
                (comp as ShengCaiYouDao).GetDeathGold(attackData.Target);
            }
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            CheckSuiJiaAnJin();
        }

        private void CheckSuiJiaAnJin()
        {
            SkillComp comp = _body.skillManager.Get(SkillNames.SuiJiaAnJin);
            // The name is reset to the plain bullet first, so the name reverts if SuiJiaAnJin is
            // no longer present.
            SkillConfig.BulletName = "AttackThrowJin";
            if (comp != null)
            {
                SkillConfig.BulletName = "AttackThrowJin_Sui";
            }
        }

        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            // A bullet is created only for the Attack event, but every frame event ends the
            // lifecycle and plays the sound.
            if (obj == SpineAnimFrameEventName.Attack)
            {
                _attackData.CreateBullet(null, false, null, true);
            }

            onAnimPlayEnd();
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
        }

        private void onAnimPlayEnd()
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}
