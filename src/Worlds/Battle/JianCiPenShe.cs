/*
 * Sums the damage the soldier takes and becomes runnable once that total exceeds
 * SkillConfig.Damage2. LogicRun clears the total and chains the Ready, Charge, Cast and Finish
 * animations. Cast subscribes a frame-event handler. On the SkillAttack event, that handler
 * unsubscribes itself and gathers living enemies of the alert factions and configured moving types
 * inside an ellipse around the soldier. It then deals Damage1 skill damage to each of them.
 */
using System;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;
using Spine;

namespace Worlds.Battle
{
    /// <summary>
    /// 【利爪喷射】
    /// 累计承受伤害超过阈值后，对范围内敌方单位造成技能伤害
    /// </summary>
    public class JianCiPenShe : DirectedSkillComp
    {
        /// <summary>
        /// Damage taken since the last cast; cleared in LogicRun.
        /// </summary>
        private float _threshold;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            // Runs automatically, including when no enemy is present and while the soldier is
            // moving.
            Data.AutoRun = true;
            Data.AttackType = SkillAttackType.Summon;
            Data.Order = 11;
            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnMove = true;
        }

        public override bool CanRun()
        {
            return _threshold > SkillConfig.Damage2;
        }

        public override void BeAttacked(BulletAttackData attackData)
        {
            base.BeAttacked(attackData);
            // Adds Hurt after the base handler has run.
            _threshold += attackData.Hurt;
        }

        public override void LogicRun()
        {
            _threshold = 0;
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        private void Cast(SoldierAnimState state)
        {
            _body.SpineController.OnFrameEvent += onFrameEvent;
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
        }

        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish);
        }

        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if(obj == SpineAnimFrameEventName.SkillAttack)
            {
                // Unsubscribing on the first SkillAttack event keeps later events from striking
                // again; because Cast uses +=, each cast adds a fresh handler.
                _body.SpineController.OnFrameEvent -= onFrameEvent;
                Vector3 pos = _body.GetAttackedPos();
                float radius = SkillConfig.DamageRange;
                float attack = SkillConfig.Damage1;
                Faction[] factions = _body.Config.AlertFactions;
                MovingType[] movingTypes = SkillConfig.MovingTypes.ToArray();
                // A horizontal capsule of width 2r and height 2r / W_H stands in for an ellipse.
                // For example, radius 100 with W_H 2 covers 200 by 100.
                Collider2D[] co = Physics2D.OverlapCapsuleAll(pos, new Vector2(2f * radius, 2f * radius/ EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0f);
                List<SoldierBase> flys = new List<SoldierBase>();
                foreach (var c in co)
                {
                    SoldierBase soldier = c.GetComponent<SoldierBase>();
                    // The Contains check drops soldiers found through more than one collider, so
                    // each one is hit only once.
                    if (soldier != null && !soldier.IsDeath && !soldier.NoLife && Array.Exists(factions, f => f == soldier.Faction) && Array.Exists(movingTypes, a => a == soldier.MovingType) && !flys.Contains(soldier))
                    {
                        flys.Add(soldier);
                    }
                }
                SetAttackData(BallisticType.None);
                foreach (var soldier in flys)
                {
                    _attackData.Target = soldier;
                    _attackData.SkillAttack(attack);
                }
            }
        }
    }
}
