/*
 * While the owner is in Idle, Idle_1 or Idle_2, plays a random idle variation. Each run picks one
 * of three actions: turn the soldier around and replay the current animation, play Idle_1, or play
 * Idle_2. OnPlayEnd resets the cooldown and finishes the lifecycle. It is called directly for the
 * turn, and as the animation's end callback for the other two. The cooldown is a random 10 to 14
 * seconds and is managed by hand.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class IdleAnim_2 : SkillComp
    {
        public override bool IsActive()
        {
            if (_body.SpineController == null) return false;
            var list = new List<SoldierAnimState>()
            { 
                SoldierAnimState.Idle,
                SoldierAnimState.Idle_1,
                SoldierAnimState.Idle_2
            };
            return list.Contains(_body.SpineController.CurrentAnimState);
        }

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.WarnOnLoseConfig = false;
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
            Data.Order = 0;

        }

        public override void OnLevelChange()
        {
            ResetCd();
        }
        public override void LogicRun()
        {
            // The integer range excludes 3, so the value is 0, 1 or 2, each about equally likely.
            int randDirection = Random.Range(0, 3);
            switch (randDirection)
            {
                case 0:
                    var rotate = _body.Rotate;
                    // A rotation in (0, 180] becomes 270, and anything else becomes 90. For
                    // example, 90 becomes 270, while 270 or 0 becomes 90.
                    if (rotate > 0 &&  rotate <= 180)
                    {
                        rotate = 270;
                    }
                    else
                    {
                        rotate = 90;
                    }
                    _body.Rotate = rotate;
                    // The replay has no end callback, so OnPlayEnd is called right after it.
                    _body.SpineController.Play(_body.SpineController.CurrentAnimState, null, true);
                    OnPlayEnd();
                    break;
                case 1:
                    _body.SpineController.Play(SoldierAnimState.Idle_1, OnPlayEnd, true);
                    break;
                case 2:
                    _body.SpineController.Play(SoldierAnimState.Idle_2, OnPlayEnd, true);
                    break;
                default:
                    break;
            }
        }

        void OnPlayEnd()
        {
            ResetCd();
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }

        void ResetCd()
        {
            Data.AutoRefreshCd = false;
            LastRunAt = _world.WorldTime;
            // The upper bound is excluded, so the cooldown is 10 to 14 seconds.
            Data.Cd = Random.Range(10, 15);
        }

        public override void OnSkillStop(SkillComp comp)
        {
            ResetCd();
        }

        public override bool CanRun()
        {
            return true;
        }
    }
}
