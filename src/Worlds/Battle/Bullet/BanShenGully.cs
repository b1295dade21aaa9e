/*
 * Splash bullet that, on landing, hides itself and strikes every living soldier inside an
 * elliptical area whose faction and moving type match the shooter's alert lists. Each target gets
 * its own target-point attack data, a flat Damage1 skill hit and the skill's soldier buff, with no
 * distance falloff and no random rolls.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Worlds.Battle.Bullet
{
    public class BanShenGully : BulletFX
    {
        Faction[] AlertFactions;

        List<MovingType> AlertMovingState = new List<MovingType>();

        public override void LogicStart()
        {
            base.LogicStart();
            AlertFactions = AttackData.Origin.Config.AlertFactions;
            AlertMovingState = AttackData.Origin.Config.AlertMovingState.ToList();
            // Invisible is added so hidden soldiers in range are still struck.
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
            Hide();
            var SkillConfig = AttackData.SkillConfig;
            var DamageRange = SkillConfig.DamageRange;
            // The ellipse is 2×DamageRange wide, with a height of that width over
            // EllipseCollider2D.W_H; range 80 with W_H 2 covers 160×80.
            var collider2Ds = Physics2D.OverlapCapsuleAll(Pos, new Vector2(2 * DamageRange, 2 * DamageRange / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
            List<SoldierBase> soldierBases = new List<SoldierBase>();

            for (int i = 0; i < collider2Ds.Length; i++)
            {
                SoldierBase soldier = collider2Ds[i].GetComponent<SoldierBase>();
                // This skips dead soldiers, soldiers with BaseHP[0] of zero, and repeat colliders
                // of a soldier already listed.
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
                // When SkillComp is null or returns no data, that soldier is skipped.
                var attackData = this.AttackData.SkillComp?.CreateBulletAttackData(BallisticType.TargetPoint);
                if (attackData != null)
                {
                    attackData.Target = soldier;
                    attackData.SkillAttack(SkillConfig.Damage1);
                    attackData.SkillComp.AddBuffFromSoldier(soldier);
                }
            }
            // The object is reactivated so the Destory coroutine can start, since Unity refuses
            // coroutines on inactive objects.
            gameObject.SetActive(true);
            StartCoroutine(Destory(false));
        }
    }
}
