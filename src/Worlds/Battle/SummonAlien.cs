/*
 * Summons soldiers one at a time from the body's ResurrectionPos onto paths of the same road.
 * OnLevelChange caches the call config that summon() reads. Cast starts summon() on
 * CoroutineHelper and plays the Cast animation with an empty callback. summon() finishes the
 * lifecycle itself after the last soldier, or earlier if the body is gone or dead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EVLARO.Core;
using PelneVik;

namespace Worlds.Battle
{
    public class SummonAlien : DirectedSkillComp
    {
        public GameObject Prefab;
        /// <summary>
        /// Call settings read from config entry 0 on each level change. summon() uses them for the
        /// count, the interval and the soldier to call.
        /// </summary>
        private CallConfig callConfig;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.TriggerOnMove = true;
            Data.TriggerOnNoEnemy = true;
            Data.AttackType = SkillAttackType.Summon;
        }
        public override void OnLevelChange()
        {
            base.OnLevelChange();
            callConfig = SkillConfig.GetCallConfig(0);
        }
        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        private void Cast(SoldierAnimState state)
        {
            CoroutineHelper.Start(summon());
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, s => { }, false, true));

        }

        private IEnumerator summon()
        {
            int index = 0;
            while (index < callConfig.CallNum)
            {
                if (_body == null || _body.IsDeath)
                {
                    break;
                }

                var curve = randomDrawLine();

                var tindex = curve.transform.GetSiblingIndex();
                // The summon data is filled in before the wait, so CurPathIdx is the body's path
                // index from before the interval started.
                SummonSoldier summonSoldier = new SummonSoldier
                {
                    pos = ResurrectionPos,
                    Call = callConfig.Call,
                    CallNum = 1,
                    TerrainPath = curve.GetLocalPath(),
                    PathID = curve.transform.GetSiblingIndex(),
                    RoadID = _world.Part<SoldierBuilderManager>().GetRoadID(tindex),
                    CurPathIdx = _body.moveComponent.CurPathIdx,
                    playIdleAnima = true,
                };

                // Each soldier, including the first, waits CallInterval world-seconds before it
                // appears. Example: with CallNum 3 and an interval of 2, soldiers appear about 2,
                // 4 and 6 world-seconds after Cast.
                var startTime = _world.WorldTime;

                while (_world.WorldTime - startTime < callConfig.CallInterval)
                {
                    yield return null;
                }

                Summon(summonSoldier);

                index++;
            }

            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
        /// <summary>
        /// 随机抽取一条路径
        /// </summary>
        /// <returns></returns>
        private CurvyPath randomDrawLine()
        {
            string tempStr = "_" + _body.RoadID;
            List<Transform> validPaths = new List<Transform>();
            foreach (Transform mT in _world.Terrain.OffensivePaths)
            {
                // Paths are matched by a substring of their name. With RoadID 2, the text "_2"
                // matches "Path_2", and it also matches any name containing "_2" elsewhere, such
                // as "Path_21".
                if (mT.name.IndexOf(tempStr) != -1)
                {
                    validPaths.Add(mT);
                }
            }
            return validPaths.Random().GetComponent<CurvyPath>();
        }
    }
}
