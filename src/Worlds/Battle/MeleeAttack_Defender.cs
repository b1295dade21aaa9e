/*
 * Drives a melee attack: this soldier taunts its target, walks to the standing point the target
 * offers it, then plays the melee animation. The coroutine aborts if either side dies or the
 * target leaves range on the way. Animation frame events deal the hit and play a sound chosen by
 * soldier type, and the end of the animation triggers the Finish life-cycle step.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using UnityEngine;
using EVLARO.Core;
using Worlds.Battle.Soldier;

namespace Worlds.Battle
{
    //近战攻击
    public class MeleeAttack_Defender : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world,
            SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.AttackType = SkillAttackType.NearCommonAttack;
            // Flying soldiers are removed from the moving types this attack can target.
            Data.MovingTypes.Remove(MovingType.Fly);
        }

        public override void LogicRun()
        {
            StartCoroutine(Run());
        }

        Vector3 endLocalPos = Vector3.zero;

        IEnumerator Run()
        {
            _body.enemyComponent.Ridicule(Target);
            TriggerSoldierLifeCycle(SoldierLifeCycle.Ready);
            // The standing point comes from the target, so the target decides where this soldier
            // stands.
            endLocalPos = Target.GetEnemyAttackPos(_body);
            //基础移动
            _body.moveComponent?.SkillMove(endLocalPos);
            // Checked once per frame until the move component reports arrival.
            while (!_body.moveComponent.IsMoveToEnd)
            {
                if (_body.IsDeath || Target == null || Target.IsDeath || !InRange(Target))
                {
                    StopSkill();
                    yield break;
                }

                yield return null;
            }

            RoteUpdate();
            // The frame callback is set before Play, so the Attack event is caught.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            _body.SpineController.Play(SoldierAnimState.AttackMelee, ID, Level, onAnimPlayEnd, false,
                _body.NearAttackSpeed);
            _body.AnimState = SoldierAnimState.AttackMelee;
            TriggerSoldierLifeCycle(SoldierLifeCycle.Cast);
        }

        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.Attack)
            {
                SetAttackData(BallisticType.None);
                // Damage is dealt on the Attack frame, not when the animation starts.
                _attackData.GeneralAttack();
            }

            // The sound below plays on every frame event, not only on Attack. The soldier type
            // picks the suffix; for example, a type mapped to 4 plays SFX_Skill{ID}_04, and all
            // other types play _01.
            var n = 1;
            switch (_body.Config.SoldierType)
            {
                case "黎朝使者万朔":
                    n = 4;
                    break;
                case "通乾宝局发财":
                    n = 5;
                    break;
                case "一级发财神兽":
                case "二级发财神兽":
                case "三级发财神兽":
                    n = 6;
                    break;
                case "一级二筒小卒":
                case "二级二筒小卒":
                case "三级二筒小卒":
                    n = 7;
                    break;
                case "安西白首":
                    n = 8;
                    break;
                default:
                    n = 1;
                    break;
            }

            AudioManagerSource.I.PlayAsync($"SFX_Skill{(int) ID}_0{n}");
        }

        void onAnimPlayEnd()
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}
