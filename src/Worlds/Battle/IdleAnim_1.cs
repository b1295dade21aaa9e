/*
 * While the owner's Spine controller is in Idle, occasionally mirrors the soldier. On run it
 * toggles CurrentAnimFlip, sets the skeleton's ScaleX to match, and finishes at once. The cooldown
 * is handled by hand: automatic refresh is off, and LastRunAt plus a random Cd are reset on level
 * change, on run and on stop.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class IdleAnim_1 : SkillComp
    {
        public override bool IsActive()
        {
            // A null Spine controller makes the skill inactive.
            return _body.SpineController == null ? false : _body.SpineController.CurrentAnimState == SoldierAnimState.Idle;
        }

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.WarnOnLoseConfig = false;
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
            Data.OccupyQueue = false;
            Data.Order = 0;
        }

        public override void OnLevelChange()
        {
            ResetCd();
        }
        public override void LogicRun()
        {
            ResetCd();

            _body.SpineController.CurrentAnimFlip = !_body.SpineController.CurrentAnimFlip;
            var flipX = _body.SpineController.CurrentAnimFlip;

            // A flipped state mirrors the skeleton with ScaleX -1, and an unflipped state restores
            // 1.
            _body.SpineController.Graphic.Skeleton.ScaleX = flipX ? -1 : 1;
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }

        void ResetCd()
        {
            Data.AutoRefreshCd = false;
            LastRunAt = _world.WorldTime;
            // The integer Random.Range excludes its maximum, so the cooldown is 15 to 19 seconds.
            Data.Cd = Random.Range(15, 20);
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
