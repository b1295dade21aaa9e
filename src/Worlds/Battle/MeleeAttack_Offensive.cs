/*
 * Runs a melee attack in which this soldier holds its position and waits for its target to reach
 * the standing point it offers. It then registers itself as the target's near enemy and plays the
 * melee animation. Run aborts if the target dies, leaves range or leaves its Skill move state
 * before arriving. Animation frame events deal the hit, the end of the animation triggers the
 * Finish life-cycle step, and a check method compiled only with CHECK_CONFIG reports standing
 * points outside the alert collider.
 */
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using Spine;
using UnityEngine;

namespace Worlds.Battle
{
    //近战攻击
    public class MeleeAttack_Offensive : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world,
            SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.AttackType = SkillAttackType.NearCommonAttack;
            Data.MovingTypes.Remove(MovingType.Fly);
        }

        public override void LogicRun()
        {
            StartCoroutine(Run());
        }

        IEnumerator Run()
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Ready);


            float _;
            // Waits while the target is still on its way to the standing point.
            while (Target != null && !IsTargetNear(out _))
            {
                // Target.moveComponent.State must stay Skill while the target approaches;
                // otherwise the wait is abandoned and the skill stops.
                if (Target.IsDeath || !InRange(Target) ||
                    Target.moveComponent.State != MovingState.Skill)
                {
                    StopSkill();
                    yield break;
                }

                yield return null;
            }

            // The loop also ends when Target becomes null, so the target is checked again before
            // attacking.
            if (Target == null || Target.IsDeath || !InRange(Target))
            {
                StopSkill();
                yield break;
            }

            TriggerSoldierLifeCycle(SoldierLifeCycle.Cast);
            // Registers this soldier on the target as a near enemy, then sets the target as this
            // soldier's own near attack enemy.
            Target.enemyComponent.Add(_body, SoldierEnemyType.Near);
            TriggerSoldierLifeCycle(SoldierLifeCycle.Ready);
            _body.enemyComponent.NearAttackEnemy = Target;
            _body.SpineController.OnFrameEvent = onFrameEvent;
            _body.SpineController.Play(SoldierAnimState.AttackMelee, ID, Level, onAnimPlayEnd, false,
                _body.NearAttackSpeed);

            // Only the listed soldier types get a sound; for any other type, n stays null and no
            // sound plays.
            string n = null;

            switch (_body.Config.SoldierType)
            {
                case "半神":
                    n = "1";
                    break;
                case "拜火贤者":
                    n = "2";
                    break;
                case "泰坦":
                    n = "4";
                    break;
                case "堕落泰坦":
                    n = "5";
                    break;
                case "阿努比斯":
                    n = "6";
                    break;
                case "异形皇后":
                    n = "7";
                    break;
                default:
                    break;
            }

            if (n != null)
            {
                AudioManagerSource.I.PlayAsync($"SFX_Skill{(int) ID}_0{n}");
            }
        }

        private bool IsTargetNear(out float distance)
        {
            // This is the point this soldier offers to Target; arrival is judged by
            // VectorHelper.IsPointNear against Target.LocalPos.
            var pos = _body.GetEnemyAttackPos(Target);
            return VectorHelper.IsPointNear(Target.LocalPos, pos, out distance);
        }

        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.Attack)
            {
                SetAttackData(BallisticType.None);
                _attackData.GeneralAttack();
            }
        }

        void onAnimPlayEnd()
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }

        public override void BeAttacked(BulletAttackData attackData)
        {
            base.BeAttacked(attackData);
        }

        /// <summary>
        /// The Conditional attribute removes calls to check unless CHECK_CONFIG is defined.
        /// </summary>
        [System.Diagnostics.Conditional("CHECK_CONFIG")]
        private void check()
        {
            // Checks the bone nodes named "1" to "3", each of which is expected to lie inside the
            // alert component's collider.
            for (int i = 0; i < 3; i++)
            {
                string name = (i + 1).ToString();
                var hasNode = false;
                var pos = _body.GetBoneNodePos(name, ref hasNode);
                var collider = alertComponent.GetComponent<Collider2D>();
                if (!collider.OverlapPoint(pos))
                {
                    Debug.LogError(
                        $"{_body.name} 近战站位点{name}在警戒框之外 间隔:{((_body.transform.position - pos).magnitude)}");
                }
            }
        }
    }
}
