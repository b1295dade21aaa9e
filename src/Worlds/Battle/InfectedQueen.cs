/*
 * When the owner's attack kills a target whose LifeLevel is below 5, starts a coroutine that
 * summons callConfig.CallNum soldiers one after another. Each soldier appears after CallInterval
 * seconds of world time, at ResurrectionPos and the owner's current path index. Each one uses a
 * random offensive path whose name contains "_" followed by the owner's RoadID. The summoning
 * stops early if the owner is gone or dead when the next summon begins.
 */
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class InfectedQueen : SkillComp
    {
        CallConfig callConfig;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            // The call config is cached per level, and summon reads it for the count, type and
            // interval.
            callConfig = SkillConfig.GetCallConfig(0);
        }

        public override void OnAttackOtherDeath(BulletAttackData attackData)
        {
            base.OnAttackOtherDeath(attackData);

            // A target with LifeLevel 5 or higher triggers nothing; each kill below that level
            // starts its own summon coroutine.
            if (attackData.Target.Config.LifeLevel < 5)
            {
                CoroutineHelper.Start(summon());
            }
        }

        IEnumerator summon()
        {
            for (int i = 0; i < callConfig.CallNum; i++)
            {
                // The owner is checked before each wait, not after it, so the owner dying during
                // the interval does not stop that pending summon.
                if (_body == null || _body.IsDeath)
                    break;
                // The path is chosen before the wait. Its sibling index is used as PathID and is
                // mapped to a road ID through the builder.
                var path = randomDrawLine();
                int roadId = path.transform.GetSiblingIndex();
                SummonSoldier summonSoldier = new SummonSoldier()
                {
                    pos = ResurrectionPos,
                    Call = callConfig.Call,
                    CallNum = 1,

                    TerrainPath = path.GetLocalPath(),
                    PathID = path.transform.GetSiblingIndex(),
                    RoadID = _world.Part<SoldierBuilderManager>().GetRoadID(roadId),
                    CurPathIdx = _body.moveComponent.CurPathIdx,

                    playIdleAnima = true,
                };

                // For example, a CallNum of 3 with an interval of 1 gives summons at about 1, 2
                // and 3 seconds of world time after the kill.
                float startTime = _world.WorldTime;
                while (_world.WorldTime - startTime < callConfig.CallInterval)
                {
                    yield return null;
                }
                Summon(summonSoldier);
            }
        }

        PelneVik.CurvyPath randomDrawLine()
        {
            // This is a substring match, so a RoadID of 2 builds "_2", which also matches names
            // such as "_21".
            string key = "_" + _body.RoadID.ToString();
            List<Transform> transforms = new List<Transform>();
            foreach (Transform item in _world.Terrain.OffensivePaths)
            {
                if (item.name.IndexOf(key) != -1)
                    transforms.Add(item);
            }
            return transforms.Random().GetComponent<PelneVik.CurvyPath>();
        }
    }
}
