/*
 * Ranged basic attack that plays the throw animation, creates a Beline-ballistic bullet on the
 * Attack frame event and then finishes the skill's life cycle. It is inactive while the soldier is
 * in near-attack range. Once the soldier also holds the FuYinBaoYang skill, it removes itself
 * instead of attacking.
 */
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    /// <summary>
    /// 抛物线攻击技能
    /// </summary>
    public class AttackThrow : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarCommonAttack;
            // Only offensive-faction soldiers may fire this attack while moving.
            if (_body.Faction == Faction.Offensive)
            {
                Data.TriggerOnMove = true;
            }
        }

        private bool active
        {
            get
            {
                if (_body.enemyComponent.IsInNearAttack)
                    return false;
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
            // When FuYinBaoYang is present, this skill removes itself and skips the attack for
            // this run.
            if (_body.skillManager.Get(SkillNames.FuYinBaoYang) != null)
            {
                _body.skillManager.Remove(SkillNames.AttackThrow);
                return;
            }
            // The handler is set before Play, so frame events from this animation reach
            // onFrameEvent.
            _body.SpineController.OnFrameEvent = this.onFrameEvent;
            _body.SpineController.Play(SoldierAnimState.AttackThrow, ID, Level, null, false, _body.FarAttackSpeed);
            SetAttackData(BallisticType.Beline);
        }

        private void onFrameEvent(SpineAnimFrameEventName frame, SkillNames id)
        {
            if (frame == SpineAnimFrameEventName.Attack)
            {
                _attackData.CreateBullet();
            }
            // This runs after any frame event that reaches this handler, so the life cycle
            // finishes and the sound plays for each event delivered, not only for Attack.
            onAnimPlayEnd();
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
        }

        private void onAnimPlayEnd()
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}
