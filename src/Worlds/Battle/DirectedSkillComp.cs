/*
 * Plays one animation step of a directed skill, and can first wait until attacker and target are
 * in position. Next is a coroutine. For an offensive body it waits for the target to reach the
 * attack position. For a defender it moves the body itself. If any check fails it calls StopSkill
 * and returns without playing. Otherwise it calls PlayAnima, which starts the Spine animation.
 * When that animation finishes, PlayAnima fires the matching lifecycle event and then the caller's
 * callback.
 */
using System;
using System.Collections;
using EVLARO.Core;
using UnityEngine;
namespace Worlds.Battle
{
    public class DirectedSkillComp : SkillComp
    {
        /// <summary>
        /// As an IEnumerator this does nothing until a coroutine runner iterates it; with
        /// waitNearTarget false it plays on the first step.
        /// </summary>
        public virtual IEnumerator Next(SoldierAnimState state, Action<SoldierAnimState> ac = null, bool waitNearTarget = false,bool loop=false)
        {
            if (waitNearTarget)
            {
                Vector3 finalPos;
                // The attack position is computed once from the current target, and the body stays
                // put while the target walks there.
                if (_body.Faction == Faction.Offensive)
                {
                    finalPos = _body.GetEnemyAttackPos(Target);
                    while (Target != null && !Target.IsDeath && !VectorHelper.IsPointNear(Target.LocalPos, finalPos,out _))
                    {
                        // If the target leaves the Skill moving state before arriving, the skill
                        // is abandoned.
                        if (Target.moveComponent.State != MovingState.Skill)
                        {
                            StopSkill();
                            yield break;
                        }

                        yield return null;
                    }
                    // The wait loop also exits when the target is gone or dead, so those cases are
                    // checked again here, together with the range check.
                    if (Target == null || Target.IsDeath || !InRange(Target))
                    {
                        StopSkill();
                        yield break;
                    }
                }
                else if (_body.Faction == Faction.Defender)
                {
                    // Here the target supplies the position the body must move to.
                    var targetPos = Target.GetEnemyAttackPos(_body);
                    _body.moveComponent?.SkillMove(targetPos);

                    while (!_body.moveComponent.IsMoveToEnd)
                        yield return null;
                    // The skill is dropped if the body died during the move or another skill
                    // (different ID) became current.
                    if (_body.IsDeath || _body.skillManager.CurrentSkill == null || _body.skillManager.CurrentSkill.ID != ID)
                    {
                        StopSkill();
                        yield break;
                    }
                    RoteUpdate();
                }
            }

            // Factions other than Offensive and Defender skip the waiting branch and play at once.
            PlayAnima(state, ac, loop);
        }

        public virtual void PlayAnima(SoldierAnimState state, Action<SoldierAnimState> ac = null,bool loop=false)
        {
            _body.SpineController.Play(state, ID, Level, () =>
            {
                // The lifecycle event fires before the caller's callback, so listeners see the new
                // stage first.
                TriggerSoldierLifeCycle(GetLifeCycle(state));
                ac?.Invoke(state);
            }, loop);
        }

        /// <summary>
        /// Maps the four DirectedSkill_ states to Ready, Charge, Cast and Finish; any other state
        /// yields None.
        /// </summary>
        private SoldierLifeCycle GetLifeCycle(SoldierAnimState state)
        {
            switch (state)
            {
                case SoldierAnimState.DirectedSkill_Ready:
                    return SoldierLifeCycle.Ready;
                case SoldierAnimState.DirectedSkill_Charge:
                    return SoldierLifeCycle.Charge;
                case SoldierAnimState.DirectedSkill_Cast:
                    return SoldierLifeCycle.Cast;
                case SoldierAnimState.DirectedSkill_Finish:
                    return SoldierLifeCycle.Finish;
                default:
                    return SoldierLifeCycle.None;
            }
        }
    }
}
