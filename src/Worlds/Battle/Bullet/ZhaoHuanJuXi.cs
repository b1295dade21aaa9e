/*
 * Summoning effect that waits for its FX animation to end, then summons the first call config's
 * units at the effect's position along the caster's path from the caster's current path index, and
 * destroys itself. Without an FX component it logs an error and sets no end callback.
 */
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    public class ZhaoHuanJuXi : BulletFX
    {
        private SummonSoldier summonSoldier;

        public override void LogicStart()
        {
            base.LogicStart();
        
            FX fx = GetComponent<FX>();
            if (fx == null)
            {
                Debug.LogError("[ZhaoHuanJuXi]无fx组件");
                return;
            }
            fx.PlayEndAction = () =>
            {
                Attack();
            };

        }

        public override void Attack()
        {
            Debug.LogFormat("[ZhaoHuanJuXi]Attack");
            SoldierBase origin = AttackData.Origin;
            summonSoldier = new SummonSoldier
            {
                pos = transform.position,
                Call = AttackData.SkillConfig.GetCallConfig(0).Call,
                CallNum = AttackData.SkillConfig.GetCallConfig(0).CallNum,
                TerrainPath = origin.TerrainPath,
                PathID = origin.PathID,
                RoadID = origin.RoadID,
                CurPathIdx = origin.moveComponent.CurPathIdx,
            };

            AttackData.SkillComp.Summon(summonSoldier);
            
            StartCoroutine(Destory(true));
        }
    }
}
