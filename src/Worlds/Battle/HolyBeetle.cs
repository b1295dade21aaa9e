/*
 * On the owner's death, summons one soldier of type SkillConfig.Call[0] at the resurrection
 * position. The summoned soldier continues along the owner's path, road and path ID. AutoRun is
 * off, so AfterDeath is the only trigger in this class.
 */
using UnityEngine;

namespace Worlds.Battle
{
    public class HolyBeetle : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = false;
        }

        public override void AfterDeath()
        {
            // The summoned soldier's GraphicOffset.y is subtracted so that its graphic lines up
            // with the resurrection point. The path index is then looked up from this adjusted
            // center.
            Vector3 center = new Vector3(ResurrectionPos.x, ResurrectionPos.y - GlobalConfig.SoldierConfigs[SkillConfig.Call[0]].GraphicOffset.y, 0);
            SummonSoldier summonSoldier = new SummonSoldier()
            {
                pos = center,
                Call = SkillConfig.Call[0],
                CallNum = 1,

                TerrainPath = _body.TerrainPath,
                PathID = _body.PathID,
                RoadID = _body.RoadID,
                CurPathIdx = SoldierBase.FindPathIndex(_body.TerrainPath, center),

                playIdleAnima = true,
            };
            Summon(summonSoldier);
        }
    }
}
