/*
 * Titan anger projectile that, on attack, summons one unit from the first Call entry at the
 * attack's start position, raises OnMoveEnd, then damages every soldier within a fixed range of
 * the projectile. Targets are filtered by the skill component's factions and the skill's moving
 * types. AllowAttack is overridden to return true unconditionally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    public class TiTanAngerBullet : BulletFX
    {
        public override void LogicStart()
        {
            base.LogicStart();
        }

        public override void Attack()
        {
            Summon();
            attack(_world, transform.position);
        }
        public override bool AllowAttack()
        {
            return true;
        }


        void Summon()
        {
            // Only the first Call entry is used; an empty Call list makes indexing throw.
            var call = AttackData.SkillConfig.Call[0];
            SummonItem(call);

            SummonEnd();
        }

        /// <summary>
        /// 召唤单位
        /// </summary>
        void SummonItem(string call)
        {
            SoldierBase origin = AttackData.Origin;
            SummonSoldier summonSoldier = new SummonSoldier
            {
                pos = AttackData.StartPos,
                Call = call,
                CallNum = 1,
                TerrainPath = origin.TerrainPath,
                PathID = origin.PathID,
                RoadID = origin.RoadID,
                CurPathIdx = SoldierBase.FindPathIndex(origin.TerrainPath, AttackData.StartPos),
            };
            AttackData.SkillComp.Summon(summonSoldier);
        }

        void SummonEnd()
        {
            AttackData.OnMoveEnd?.Invoke(AttackData, gameObject);
        }

        void attack(BattleWorld world, Vector3 startPoint)
        {
            // A fixed radius of 50 goes to the ellipse overlap, independent of the skill's
            // DamageRange.
            int atkRange = 50;

            var attackfactions = AttackData.SkillComp.Data.Factions.ToArray();
            var MovingTypes = AttackData.SkillConfig.MovingTypes.ToArray();

            IList<SoldierBase> ls = AttackCompute.OverlapEllipseSoldier(atkRange, startPoint, attackfactions, MovingTypes);
            foreach (var item in ls)
            {
                // Target is overwritten for each soldier before dealing Damage1, so after the loop
                // AttackData points at the last one hit.
                AttackData.Target = item;
                AttackData.SkillAttack(AttackData.SkillConfig.Damage1);
            }
        }

    }
}
