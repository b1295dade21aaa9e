/*
 * A summon skill that plays a chained ready, charge, cast and finish animation, each stage's
 * callback starting the next through Next. At cast it opens every offensive summon point with the
 * door animation and waits 1.5 s. It then spawns CallNum soldiers of the first call entry at each
 * point, one per second of battle time along that point's curved path. After CallNum + 1 seconds
 * it plays the door-closing animation.
 */
using System.Collections.Generic;
using UnityEngine;
using EVLARO.Core;
using System.Collections;

namespace Worlds.Battle
{
    /// <summary>
    /// 阿门儿
    /// </summary>
    public class DeathCall : DirectedSkillComp
    {

        /// <summary>
        /// Seconds of battle time between spawns at one door, fixed to 1 in OnLevelChange.
        /// </summary>
        private float _buildDelay;
        private int _buildCount;
        private string _soldierID;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnMove = true;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            // Only the first call entry is used. GetCallConfig caches it, so repeated level
            // changes reuse the same values.
            CallConfig callConfig = SkillConfig.GetCallConfig(0);
            _buildDelay = 1f;
            _buildCount = callConfig.CallNum;
            _soldierID = callConfig.Call;
        }

        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
            AudioManagerSource.I.PlayAsync("SFX_Skill1070_01");
        }

        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        private void Cast(SoldierAnimState state)
        {
            callSkill();
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
        }

        /// <summary>
        /// 释放技能逻辑 召唤
        /// </summary>
        private void callSkill()
        {
            // 取城门口正门
            Transform[] paths = _world.Terrain.OffensiveSummonPoints;
            // With no summon points it logs and spawns nothing, but Cast still goes on to the cast
            // and finish animations.
            if (paths.Length == 0)
            {
                Debug.LogError("召唤起点数不足");
                return;
            }
            StartCoroutine(WaitOpenDoor(paths));
        }
        /// <summary>
        /// 等待门开了　让士兵一个一个出来 等待 将门关闭
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        private IEnumerator WaitOpenDoor(Transform[] paths)
        {
            for (int i = 0; i < paths.Length; i++)
            {
                var door = paths[i].GetComponent<Animator>();
                door.enabled = true;
                door.Play("DeathCall");
            }
            yield return new WaitForSeconds(1.5f);

            for (int i = 0; i < paths.Length; i++)
            {
                // Each door gets its own coroutine, so all doors spawn in parallel.
                CoroutineHelper.Start(summon(paths[i]));
            }

            // Example: CallNum 3 closes the doors 4 s after spawning begins, one second after the
            // third one-second spawn wait, when battle time and Unity time run at the same pace.
            yield return new WaitForSeconds(_buildCount * 1f + 1f);

            for (int i = 0; i < paths.Length; i++)
            {
                paths[i].GetComponent<Animator>().Play("DeathCallReturn");
            }
        }

        private IEnumerator summon(Transform path)
        {
            path.GetComponent<Animator>().enabled = true;
            for (int i = 0; i < _buildCount; i++)
            {
                // 等待 创建单位的 CD
                float startTime = _world.WorldTime;
                // Waits on the battle's WorldTime rather than Unity time, so the spawn pace
                // follows the battle clock.
                while (_world.WorldTime - startTime < _buildDelay)
                {
                    yield return null;
                }
                createSoldier(path);
                // GameOver is checked after spawning, so that step's soldier is still created
                // before the loop stops.
                if (_world.GameOver)
                {
                    break;
                }
            }
            yield return new WaitForSeconds(0.25f);
        }

        private void createSoldier(Transform path)
        {
            List<Vector3> pathArr = new List<Vector3>();
            // The first child with a CurvyPath supplies the route. Its first point is also the
            // spawn position.
            for (int i = 0; i < path.childCount; i++)
            {
                var tmp = path.GetChild(i).GetComponent<PelneVik.CurvyPath>();
                if (tmp != null)
                {
                    pathArr = tmp.GetLocalPath();
                    break;
                }
            }

            // Each call spawns a single soldier that starts at the beginning of the route.
            var SummonSoldier = new SummonSoldier
            {
                pos = pathArr[0],
                Call = _soldierID,
                CallNum = 1,
                TerrainPath = pathArr,
                PathID = 0,
                RoadID = 0,
                CurPathIdx = 0,
            };
            Summon(SummonSoldier);
        }

        private void Finish(SoldierAnimState obj)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish));
        }
    }
}
