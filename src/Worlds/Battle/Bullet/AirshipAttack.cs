/*
 * Airship strike that explodes where the bullet lands. LogicStart copies the shooter's alert
 * factions and moving types and mirrors the sprite toward the target, and BeforeMoveEnd marks the
 * shot as a hit. Attack hides the object and gives each living matching soldier inside an
 * elliptical area its own parabola attack, then reactivates the object and starts its Destory
 * coroutine. One damage roll and one dizziness roll are drawn per explosion and shared by every
 * target.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    /// <summary>
    /// 飞艇攻击
    /// </summary>
    public class AirshipAttack : BulletFX
	{
        /// <summary>
        /// Factions the shooter's config lets it strike; a soldier must match one of these to be
        /// hit.
        /// </summary>
        Faction[] AlertFactions;

        List<MovingType> AlertMovingState = new List<MovingType>();

        public override void LogicStart()
        {
            base.LogicStart();
            AlertFactions = AttackData.Origin.Config.AlertFactions;
            AlertMovingState = AttackData.Origin.Config.AlertMovingState.ToList();
            // Invisible is appended so invisible soldiers inside the blast are still hit even when
            // the config list leaves that state out.
            AlertMovingState.Add(MovingType.Invisible);
            // The sprite is mirrored on x when the predicted point lies to the right of the start
            // point; a zero or negative x difference keeps the normal scale.
            if ((AttackData.PredictPos - AttackData.StartPos).x > 0)
            {
                transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
        }

        /// <summary>
        /// 移动结束之前
        /// </summary>
        public override void BeforeMoveEnd()
        {
            Hit = true;
        }

        /// <summary>
        /// 攻击
        /// </summary>
        public override void Attack()
        {
            Vector3 Pos = transform.position;
            Hide();
            var SkillConfig = AttackData.SkillConfig;
            var DamageRange = SkillConfig.DamageRange;
            // The capsule is 2×DamageRange wide, and its height is divided by
            // EllipseCollider2D.W_H, giving an ellipse; for example, range 100 with W_H 2 scans a
            // 200×100 area.
            var collider2Ds = Physics2D.OverlapCapsuleAll(Pos, new Vector2(2 * DamageRange, 2 * DamageRange / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
            float atkper = _world.BattleTalentConfig.Skill_ArtilleryAttackAttenuation;
            float dizzinessper = _world.BattleTalentConfig.ArtilleryTowerDizziness;
            // damageAdd is 1 with chance atkper and Damage2 otherwise; it is rolled once, so all
            // targets share the outcome.
            float damageAdd = UnityEngine.Random.Range(0, 1f) < atkper ? 1 : SkillConfig.Damage2;
            bool isDizziness = UnityEngine.Random.Range(0, 1f) < dizzinessper;
            List<SoldierBase> soldierBases = new List<SoldierBase>();

            for (int i = 0; i < collider2Ds.Length; i++)
            {
                SoldierBase soldier = collider2Ds[i].GetComponent<SoldierBase>();
                if (soldier != null && !soldier.IsDeath && System.Array.Exists(AlertFactions, f => f == soldier.Faction) && AlertMovingState.Contains(soldier.MovingType))
                {
                    // A soldier with several colliders appears more than once in collider2Ds, so
                    // it is listed only once and damaged once.
                    if (!soldierBases.Contains(soldier))
                    {
                        soldierBases.Add(soldier);
                    }
                }
            }

            foreach (var soldier in soldierBases)
            {
                var attackData = this.AttackData.SkillComp?.CreateBulletAttackData(BallisticType.Parabola);
                if (attackData != null)
                {
                    attackData.Target = soldier;
                    // Only soldiers farther than DamageRange×Damage1 from the centre get
                    // PowerAddPercent; with range 100 and Damage1 0.5, that means those beyond 50
                    // units.
                    if ((Pos - soldier.transform.position).magnitude > DamageRange * SkillConfig.Damage1)
                    {
                        attackData.PowerAddPercent = damageAdd;
                    }
                    attackData.GeneralAttack();
                    // 如果没被闪避或者免伤，命中的概率使人眩晕
                    if (!attackData.Dodge && !attackData.Invincible && isDizziness)
                    {
                        // 添加眩晕Buff
                        attackData.SkillComp.AddBuffFromTower(soldier);
                    }
                }
            }
            // Unity cannot start a coroutine on an inactive GameObject, so the object is made
            // active before Destory is started.
            gameObject.SetActive(true);
            StartCoroutine(Destory(false));
        }
    }
}
