/*
 * Close-range skill that plays the ready, cast and finish animations in sequence. On the cast
 * animation's SkillAttack frame event, it damages and debuffs every living soldier in a horizontal
 * capsule around the body, provided the soldier matches the skill's factions and moving types.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 爆发哨兵
    /// </summary>
    public class PoisonGas : DirectedSkillComp
    {

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            this.Data.AttackType = SkillAttackType.NearSkill;
        }

        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Cast));
        }
        void Cast(SoldierAnimState state)
        {
            // The frame callback is assigned, replacing any previous one, before the cast
            // animation starts, so the hit lands on the animation frame.
            _body.SpineController.OnFrameEvent = onFrameEvent;   //技能命中动画帧回调事件
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
        }
        void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish));
        }

        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                // The capsule is twice DamageRange wide, and its height is that width divided by
                // EllipseCollider2D.W_H. For example, a DamageRange of 3 and a W_H of 2 give a 6
                // by 3 capsule centred on the arrow start position.
                Collider2D[] enemys = Physics2D.OverlapCapsuleAll(this._body.GetArrowStartPos(), new Vector2(2 * SkillConfig.DamageRange, (2 * SkillConfig.DamageRange) / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);

                foreach (var item in enemys)
                {
                    SoldierBase soldier = item.GetComponent<SoldierBase>();
                    
                    // Colliders without a SoldierBase are skipped, as are dead soldiers and
                    // soldiers outside the configured factions or moving types.
                    if (soldier != null && !soldier.IsDeath && System.Array.Exists(data.Factions.ToArray(), f => f == soldier.Faction) && System.Array.Exists(data.MovingTypes.ToArray(), a => a == soldier.MovingType))
                    {
                        BulletAttackData bullData = new BulletAttackData();

                        bullData.Target = soldier;
                        bullData.Skill = SkillNames.PoisonGas;
                        // Each hit deals Damage1 with night damage reduction off, then applies the
                        // first configured buff, credited to this body.
                        bullData.NightDamageReduction = false;

                        bullData.SkillAttack(this.SkillConfig.Damage1);  
                        soldier.buffManager.AddFromSoldier(this._body, ID, SkillConfig.BuffId[0]);
                    }
                }
            }

        }
    }
}
