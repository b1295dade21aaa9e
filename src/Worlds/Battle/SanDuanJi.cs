/*
 * Three-level directed melee skill. Each LogicRun either rolls a level from 1 to 3 and plays the
 * Ready, Charge and level-specific Cast animations, or gives up and retries shortly. During the
 * cast, each SkillAttack frame event damages every live soldier of the configured factions and
 * moving types inside a horizontal capsule at the target point. count advances once per event, so
 * successive hits use successive Call and BuffId entries.
 */
using EVLARO.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using EVLARO.Play;

namespace Worlds.Battle
{
    public class SanDuanJi : DirectedSkillComp
    {
        private PRDRandom rDRandom = new PRDRandom();
        private Vector3 targetPos;
        /// <summary>
        /// Index of the current SkillAttack frame event within one cast; reset to 0 before each
        /// cast.
        /// </summary>
        private int count;
        /// <summary>
        /// Rolled level from 1 to 3, or 0 when the skill does not fire this run.
        /// </summary>
        private int lv;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.NearSkill;
        }

        public override void LogicRun()
        {
            lv = 0;
            if (rDRandom.MathRandom(0.35f, ""))
            {
                this.skillCasted = true;
                // Integer Range(0, 35) yields 0 to 34: 1 to 5 gives level 3, 6 to 10 gives level
                // 2, and 0 or 11 to 34 gives level 1, so the odds are 5, 5 and 25 out of 35.
                int rand = UnityEngine.Random.Range(0, 35);
                if (rand > 0 && rand <= 5)
                {
                    lv = 3;
                }
                else if (rand > 0 && rand <= 10)
                {
                    lv = 2;
                }
                else
                {
                    lv = 1;
                }
            }
            else
            {
                TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
                // Sets LastRunAt as if the skill had last run Cd minus 0.2 seconds ago; with Cd 5
                // at WorldTime 100 it becomes 95.2.
                this.LastRunAt = _world.WorldTime + 0.2f - this.SkillConfig.Cd;
            }

            if (lv > 0)
            {
                count = 0;
                StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
            }
        }

        private void Charge(SoldierAnimState state) 
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        private void Cast(SoldierAnimState state)
        {
            // The sound name carries the level, so lv 2 gives a name ending in "_02".
            AudioManagerSource.I.PlayAsync($"SFX_Skill{(int)ID}_0{lv}");

            // Captured once at cast time, so later target movement does not shift the hit area;
            // with no target the area centres on the caster.
            targetPos = Target != null ? Target.GetAttackedPos() : _body.transform.position;
            _body.SpineController.OnFrameEvent = onFrameEvent;
            // The animation name is built from the level, so lv 3 plays "1103_3/Cast_S"; its
            // Complete event moves on to the Finish animation.
            TrackEntry taret = _body.SpineController.Graphic.AnimationState.SetAnimation(0, $"1103_{lv}/Cast_S", false);
            taret.Complete += Anima_End;
        }

        private void Anima_End(TrackEntry trackEntry)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish));
        }

        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj != SpineAnimFrameEventName.SkillAttack) return;

            Vector2 effectPos = targetPos;
            float width = 2 * this.SkillConfig.DamageRange;
            // Height is the width divided by EllipseCollider2D.W_H; for example, DamageRange 100
            // gives a width of 200 and a height of 200 / W_H.
            float height = 2 * this.SkillConfig.DamageRange / EllipseCollider2D.W_H;
            //对安全范围进行伤害
            Collider2D[] cols = Physics2D.OverlapCapsuleAll(effectPos, new Vector2(width, height), CapsuleDirection2D.Horizontal, 0);
            foreach (var col in cols)
            {
                SoldierBase soldier = col.GetComponent<SoldierBase>();
                if (soldier != null)
                {
                    //死亡就无视
                    if (soldier.IsDeath)
                        continue;
                    if (Array.Exists(this.data.Factions.ToArray(), (f) => { return f == soldier.Faction; }))
                    {
                        if (Array.Exists(this.data.MovingTypes.ToArray(), (a) => { return a == soldier.MovingType; }))
                        {
                            BulletAttackData attackData = new BulletAttackData();
                            attackData.Target = soldier;
                            // Call and BuffId need an entry for every SkillAttack event in the
                            // cast animation, or these indexes go out of range.
                            attackData.SkillAttack(int.Parse(this.SkillConfig.Call[this.count]), false);

                            // Removes the previous hit's buff before adding this hit's buff. On
                            // the first event count is 0, so BuffId[0] is removed and re-added; on
                            // the third event BuffId[1] is replaced by BuffId[2].
                            int tempCount = count - 1 < 0 ? 0 : count - 1;
                            int ramId = this.SkillConfig.BuffId[tempCount];
                            if (soldier.buffManager.HaveBuffId(ramId))
                            {
                                soldier.buffManager.Remove(ramId);
                            }
                            soldier.buffManager.AddFromSoldier(_body, ID, this.SkillConfig.BuffId[this.count]);
                        }
                    }
                }
            }
            // Advances once per frame event, not once per soldier hit.
            count = count + 1;
        }
    }
}
