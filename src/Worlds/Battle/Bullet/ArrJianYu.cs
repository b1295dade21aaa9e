/*
 * Arrow-rain strike that lands at the bullet's position and damages each living soldier in an
 * elliptical area whose faction and moving type match the shooter's alert lists. Soldiers whose
 * first BaseHP entry is zero are skipped. Low-health targets take extra damage, and every hit also
 * applies the skill's soldier buff before the object tears itself down with Destory(true).
 */
using EVLARO.Core;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    /// <summary>
    /// 箭降雨
    /// </summary>
    public class ArrJianYu : BulletFX
    {
        Faction[] AlertFactions;

        List<MovingType> AlertMovingState = new List<MovingType>();

        public override void LogicStart()
        {
            base.LogicStart();
            AlertFactions = AttackData.Origin.Config.AlertFactions;
            AlertMovingState = AttackData.Origin.Config.AlertMovingState.ToList();
            // Adding Invisible lets the rain hit invisible soldiers even when the config list
            // leaves them out.
            AlertMovingState.Add(MovingType.Invisible);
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
            Debug.Log($"[FG] {name} {Pos}");
            // A landing point at the world origin is logged as an error, but the attack still
            // proceeds.
            if (Pos.Approximately(Vector3.zero))
            {
                Debug.LogError($"");
            }
            var SkillConfig = AttackData.SkillConfig;
            var DamageRange = SkillConfig.DamageRange;
            // This is the same elliptical area as the other splash bullets: 2×DamageRange wide,
            // with its height divided by EllipseCollider2D.W_H.
            var collider2Ds = Physics2D.OverlapCapsuleAll(Pos, new Vector2(2 * DamageRange, 2 * DamageRange / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);

            List<SoldierBase> soldierBases = new List<SoldierBase>();

            for (int i = 0; i < collider2Ds.Length; i++)
            {
                SoldierBase soldier = collider2Ds[i].GetComponent<SoldierBase>();
                // Soldiers with BaseHP[0] of zero are excluded, and the Contains check keeps a
                // soldier with several colliders from being hit twice.
                if (soldier != null && !soldier.IsDeath && System.Array.Exists(AlertFactions, f => f == soldier.Faction)
                    && AlertMovingState.Contains(soldier.MovingType)
                    && soldier.Config.BaseHP[0] != 0
                    && !soldierBases.Contains(soldier))
                {
                    soldierBases.Add(soldier);
                }
            }
            foreach (var soldier in soldierBases)
            {
                var attackData = this.AttackData.SkillComp?.CreateBulletAttackData(BallisticType.Parabola);

                if (attackData != null)
                {
                    attackData.Target = soldier;
                    var damage = SkillConfig.Damage1;
                    var life = SkillConfig.Life;
                    // Targets below Life as a fraction of MaxHP take Damage1 + Damage2; with MaxHP
                    // 1000 and Life 0.3, the bonus applies under 300 HP.
                    if (soldier.HP < soldier.MaxHP * life)
                    {
                        damage += SkillConfig.Damage2;
                    }
                    attackData.SkillAttack(damage);
                    attackData.SkillComp.AddBuffFromSoldier(soldier);
                }
            }
            // The object is reactivated first because Unity cannot start a coroutine on an
            // inactive GameObject.
            gameObject.SetActive(true);
            StartCoroutine(Destory(true));
        }
    }
}
