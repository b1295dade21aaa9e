/*
 * Player-cast skill that stops the soldier's current skill, becomes the current skill and plays
 * Ready, Charge and Cast in sequence through coroutines. On the Cast animation's SkillAttack frame
 * it fires a bullet aimed at its own soldier, starting from the "BeBorn" bone. Its cooldown clock
 * starts far in the past and is pushed further back each time the soldier builder starts, by
 * Downcount times a global weight. skillCasted stays true from the cast until the Cast animation
 * ends.
 */
using EVLARO.Core;
using UnityEngine;
using Spine;

namespace Worlds.Battle
{
    /// <summary>
    /// 【金剑拦生】
    /// </summary>
    public class JingJieLanSheng : DirectedSkillComp
    {
        private Vector3 _startPoint;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
            // A last run at -10000 makes the skill count as long past its last use when the battle
            // starts.
            LastRunAt = -10000;
            // The listener is registered here and removed in OnDestroy, so it lasts exactly as
            // long as the component.
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start, MessengerDispatchOrder.Before);
        }

        private void OnDestroy()
        {
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
        }

        private void onSoldierBuilder_Start(object obj)
        {
            // Moving LastRunAt earlier shortens the remaining wait. For example, Downcount 5 with
            // weight 2 moves it back 10.
            LastRunAt -= _world.Part<SoldierBuilderManager>().Downcount *
                         BattleWorld.GlobalConfig[BattleGlobalConfigKeys.PlayerSkill_Meteorite_CD_Weight].Single;
        }

        private void Charge(SoldierAnimState state)
        {
            this.StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast, false));
        }

        private void Cast(SoldierAnimState state)
        {
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"VO_Skill{(int)ID}_1");
            // The assignment replaces any existing handler, so only this skill reacts to the Cast
            // animation's events.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            this.StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd, false));
        }

        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                BulletAttackData bulletAttackData = CreateBulletAttackData(BallisticType.None, null);
                // Returns without a bullet when no attack data could be built.
                if (bulletAttackData == null)
                {
                    return;
                }

                bulletAttackData.Target = _body;
                bulletAttackData.CreateBullet(null, false, null, true);
            }
        }

        public override Vector3 StartPos(BulletAttackData atkData)
        {
            bool anchor = false;
            return _body.GetBoneNodePos("BeBorn", ref anchor);
        }

        public override void PlayerSkillCast(Vector3 point)
        {
            _body.skillManager.StopCurrentSkill(true);
            TriggerSoldierLifeCycle(SoldierLifeCycle.None);
            _body.skillManager.CurrentSkill = this;
            base.PlayerSkillCast(point);
            skillCasted = true;
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge, false));
            // Completion is reported right after the animations start; the actual effect still
            // follows through Charge, Cast and the frame event.
            playerSkillCastCastComplete();
        }

        private void onAnimPlayEnd(SoldierAnimState obj)
        {
            skillCasted = false;
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}
