/*
 * Runs a ranged throw attack. When the skill is active, LogicRun hooks the frame handler, plays
 * the throw animation at the body's far-attack speed and builds straight-line attack data. The
 * animation's frame events then spawn the bullet and close the skill's lifecycle. The skill
 * declines to run while the body's enemy component reports a near-range fight.
 */
namespace Worlds.Battle
{
    // 符印包氧技能组件
    public class FuYinBaoYang : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarCommonAttack;
            Data.TriggerOnMove = false;
        }

        public override void LogicRun()
        {
            // The handler is assigned before Play so that the Attack frame of this animation
            // reaches onFrameEvent.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            _body.SpineController.Play(SoldierAnimState.AttackThrow, ID,Level,null, false,_body.FarAttackSpeed);
            SetAttackData(BallisticType.Beline);
        }

        bool active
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

        void onFrameEvent(SpineAnimFrameEventName obj,SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.Attack)
            {
                _attackData.CreateBullet(null, false, null, true);
            }
            // This runs for every frame event, not only Attack, so the first event of any kind
            // finishes the lifecycle and plays the sound.
            onAnimPlayEnd();
            EVLARO.Core.MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
        }

        void onAnimPlayEnd()
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}
