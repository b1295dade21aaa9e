/*
 * Runs a far skill that chains its Ready, Charge, Cast and Finish animations. At Cast it prepares
 * attack data, and hooks the body's frame event only when a living target exists. On the
 * SkillAttack frame it draws a line effect from the body's arrow start to the target for half a
 * second, triggers the line's boom effect, adds buffs and plays a sound. The line keeps following
 * the target and is removed early if the target dies.
 */
using System.Collections;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class ZuanXinZhou : DirectedSkillComp
    {
        public GameObject LinePrefab;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill; // 攻击类型
            // The voice line plays only below level 2, so configuring at higher levels stays
            // silent.
            if (Level < 2)
            {
                MonoSingleton<AudioManagerSource>.I.PlayAsync($"VO_Skill{(int)ID}_01");
            }
        }

        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        private void Cast(SoldierAnimState state)
        {
            SetAttackData(BallisticType.None);
            if (_attackData.Target != null && !_attackData.Target.IsDeath)
            {
                // Without a live target this handler is not installed, but the animation chain
                // below still runs.
                _body.SpineController.OnFrameEvent = onFrameEvent;
            }

            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
        }

        private void onFrameEvent(SpineAnimFrameEventName eventName, SkillNames skillId)
        {
            if (eventName == SpineAnimFrameEventName.SkillAttack)
            {
                // Checked again because the target can die between Cast and this frame.
                if (_attackData.Target == null || _attackData.Target.IsDeath)
                {
                    return;
                }

              CoroutineHelper.Start(playLineAnim());

                AddBuffFromSoldier();
                MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
            }
        }

        private IEnumerator playLineAnim()
        {
            // The start point is fixed, and only the end follows the target.
            var endPos = _attackData.GetTargetAttackedPos();
            var startPos = _body.GetArrowStartPos();
            const float animTime = .5f;
            var endTime = _world.WorldTime + animTime;
            var rect = Object.Instantiate(LinePrefab, _world.Terrain.transform).transform.AsRT();
            rect.position = startPos;
            var d = Vector3.Distance(rect.position, endPos);
            var sizeDelta = rect.sizeDelta;
            // The width is set to the distance so the line spans from start to target. For
            // example, a start at (0,0) and a target at (300,400) give a width of 500.
            sizeDelta.x = d;
            rect.sizeDelta = sizeDelta;
            // Pointing the right axis at the target rotates the line toward it.
            rect.right = Vector3.Normalize(endPos - startPos);
            var bulletFx = rect.gameObject.GetComponent<Bullet.BulletFX>();
            // The effect receives the shared attack data before BoomFX is triggered.
            bulletFx.AttackData = _attackData;
            bulletFx.BoomFX();
            while (_world.WorldTime < endTime)
            {
                yield return null;
                // The yield comes first, so the first refresh happens on the next frame.
                if (_attackData.Target == null || _attackData.Target.IsDeath)
                {
                    break;
                }

                // Distance is measured from rect.position, which stays at startPos, so the line
                // stretches rather than moves.
                d = Vector3.Distance(rect.position, _attackData.GetTargetAttackedPos());
                sizeDelta = rect.sizeDelta;
                sizeDelta.x = d;
                rect.sizeDelta = sizeDelta;
                rect.right = Vector3.Normalize(_attackData.GetTargetAttackedPos() - startPos);
            }

            // The line is destroyed after 0.5 seconds of world time, or as soon as the target is
            // gone or dead.
            Object.Destroy(rect.gameObject);
        }

        private void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null));
        }
    }
}
