/*
 * Conversion effect that, when a low-level target has died, summons one unit of the first Call
 * entry where the target stood and plays a conversion effect on it. It needs both origin and
 * target, a dead target and life level 0 or below; otherwise only the base attack runs. The unit
 * follows the caster's terrain path from the path index found for the target's position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle.Bullet
{
    public class ZhuanHua : BulletFX
    {
        public override void Attack()
        {
            base.Attack();
            if (AttackData.Origin == null || AttackData.Target == null)
            {
                return;
            }

            // 目标存活，不释放
            if (AttackData.Target.IsDeath == false)
            {
                return;
            }

            // 目标非低级怪，不释放
            if (AttackData.Target.Config.LifeLevel > 0)
            {
                return;
            }

            // 召唤兵
            SummonSoldier summonSoldier = new SummonSoldier
            {
                pos = AttackData.Target.transform.position,
                Call = AttackData.SkillConfig.Call[0],
                CallNum = 1,
                TerrainPath = AttackData.Origin.TerrainPath,
                PathID = AttackData.Origin.PathID,
                RoadID = AttackData.Origin.RoadID,
                CurPathIdx = SoldierBase.FindPathIndex(AttackData.Origin.TerrainPath, AttackData.Target.transform.position),
                playIdleAnima = true,
            };

            List<SoldierBase> summonSoldiers = AttackData.SkillComp.Summon(summonSoldier);

            // The prefab is loaded synchronously with WaitForCompletion and placed on the first
            // summoned unit; its FX end callback destroys it.
            var effectComponent = Addressables.InstantiateAsync("Battle/FX/Bullet/ZhuanHuaEffects.prefab", _world.Terrain.transform).WaitForCompletion();
            // Expects Summon to return at least one soldier; an empty list throws here.
            effectComponent.transform.position = summonSoldiers[0].transform.position;
            effectComponent.GetComponent<FX>().PlayEndAction = () =>
            {
                Destroy(effectComponent);
            };
        }
    }
}
