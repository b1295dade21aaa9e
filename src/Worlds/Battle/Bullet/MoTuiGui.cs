/*
 * Effect that rides a bone of its target soldier for the skill's KeepTime and re-targets when the
 * soldier is lost. SetPosMtg binds the BoneFollowerGraphic to the target's skeleton. When the
 * target is missing or dead, RemindTarget searches a capsule around the effect for the nearest
 * living offensive soldier of an allowed moving type. It stores that soldier in AttackData, in the
 * skill component and in the MoTuiGui skill's SkillTarget, then restarts the timer through
 * LoopSkill. With no candidate, it clears the targets and destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using Spine.Unity;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    public class MoTuiGui : BulletFX
    {
        MovingType[] AlertMovingState = new MovingType[0];
        BoneFollowerGraphic BonePos;
        float KeepTime;
        public override void LogicStart()
        {
            AlertMovingState = AttackData.SkillComp.Data.MovingTypes.ToArray();
            // Fetched before SetPosMtg runs, since SetPosMtg writes the skeleton and bone into it.
            BonePos = GetComponent<BoneFollowerGraphic>();
            base.LogicStart();
            KeepTime = AttackData.SkillConfig.KeepTime;
            SetPosMtg(AttackData.Target);
            StartCoroutine(CallSkill());
        }

        IEnumerator CallSkill()
        {
            float startTime = _world.WorldTime;

            while (_world.WorldTime - startTime < KeepTime)
            {
                // A null target re-targets without shortening KeepTime. A dead one first subtracts
                // the elapsed time: KeepTime 10 and a death after 4 seconds leaves 6 for the next
                // target.
                if (AttackData.Target == null) //如果敌人单位为空，则增加寻找目标的机制
                {
                    RemindTarget();
                    yield break;
                }
                else if (AttackData.Target.IsDeath) //如果敌人单位死亡，则同样增加寻找目标机制
                {
                    KeepTime -= _world.WorldTime - startTime;
                    RemindTarget();
                    yield break;
                }
                yield return null;
            }

            Destroy(this.gameObject);
        }
        void RemindTarget()
        {
            Vector3 pos = transform.position;
            // When the last target was flagged as flying, the search centre moves 120 units down
            // from the effect.
            if (AttackData.TagetIsFly)
            {
                pos -= new Vector3(0, 120, 0);
            }
            float damage = AttackData.SkillConfig.DamageRange;
            float startTime = _world.WorldTime;
            var list = new List<SoldierBase>();
            Vector3 size = new Vector3(2 * damage, 2 * damage / EllipseCollider2D.W_H);

            Collider2D[] hits = Physics2D.OverlapCapsuleAll(pos, size, CapsuleDirection2D.Horizontal, 0);

            //攻击选区
            foreach (var hit in hits)
            {
                SoldierBase soldier = hit.GetComponent<SoldierBase>();

                if (soldier != null && !soldier.IsDeath
                    && soldier.Faction == Faction.Offensive //阵营限制
                    && Array.Exists(AlertMovingState, (a) => { return a == soldier.MovingType; }))
                {
                    list.Add(soldier);
                }
            }

            if (list.Count > 0)
            {
                // Same truncated-distance sort as elsewhere: the nearest whole-unit distance comes
                // first.
                list.Sort((l, r) =>
                      (int)(transform.position - l.transform.position).magnitude - (int)(transform.position - r.transform.position).magnitude
                );
                var skillComp = (Worlds.Battle.MoTuiGui)AttackData.SkillComp;
                // The new target goes into all three holders so the skill component and this
                // effect agree.
                AttackData.SkillComp.Target = AttackData.Target = skillComp.SkillTarget = list[0];
                SetPosMtg(AttackData.Target);
                StartCoroutine(LoopSkill());
            }
            else
            {
                // No candidates: the targets are cleared and the effect is destroyed.
                AttackData.SkillComp.Target = AttackData.Target = null;
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Runs the remaining KeepTime for a re-acquired target, chaining another RemindTarget if
        /// that one dies too.
        /// </summary>
        IEnumerator LoopSkill()
        {
            float startTime = _world.WorldTime;
            while (_world.WorldTime - startTime < KeepTime)
            {
                if (AttackData.Target.IsDeath)
                {
                    KeepTime -= _world.WorldTime - startTime;
                    RemindTarget();
                    yield break;
                }

                yield return null;
            }
            Destroy(this.gameObject);
        }

        void SetPosMtg(SoldierBase soldier)
        {
            // Without a soldier, it moves to the skill's last SkillTarget when one exists and
            // searches from there.
            if (soldier == null)
            {
                var skillComp = (Worlds.Battle.MoTuiGui)AttackData.SkillComp;
                if (skillComp.SkillTarget != null)
                {
                    transform.position = skillComp.SkillTarget.transform.position;
                }
                RemindTarget();
                return;
            }
            BonePos.SkeletonGraphic = soldier.SpineController.Graphic;
            // This flag, set from Everything() on the soldier's move area, later lowers the
            // RemindTarget search centre.
            AttackData.TagetIsFly = soldier.Config.MoveArea.Everything();
            // Prefers a bone named Buff1 and falls back to Hit when the skeleton has none.
            if (BonePos.SkeletonGraphic.Skeleton.FindBone("Buff1") is null)
            {
                BonePos.boneName = "Hit";
            }
            else
            {
                BonePos.boneName = "Buff1";
            }
            BonePos.followBoneRotation = true;
            BonePos.followSkeletonFlip = true;
        }
        public override void Attack() { }
    }
}
