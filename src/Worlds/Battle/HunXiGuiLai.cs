/*
 * A summon skill with the same ready, charge, cast and finish animation chain. The number of lit
 * lamps on the boss power UI decides how many second summon points open, and zero lamps turns
 * auto-run off. At cast it opens those doors and waits 2.5 s. It then gives each lamp its slice of
 * the Call list, spawned one per second of battle time, and closes the doors after lamp count + 1
 * seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Event = Spine.Event;
using EVLARO.Core;
using System.Collections;

namespace Worlds.Battle
{
    /// <summary>
    /// 魂兮归来
    /// </summary>
    public class HunXiGuiLai : DirectedSkillComp
    {
        /// <summary>
        /// Fixed to 1 s of battle time in OnLevelChange.
        /// </summary>
        private float _buildDelay;  //单次 召唤 多个士兵的 间隔时间
        private int _lightCount;    //亮灯个数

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
            _buildDelay = 1f;
            // The UI object is found by path and LightCount is read at level change, not at cast,
            // so lamps lit later only count after the next level change.
            _lightCount = GameObject.Find("BossBloodStripPanel/ANBS").GetComponent<BossPowerUI>().LightCount;
            if (_lightCount == 0)
            {
                Data.AutoRun = false;
            }
        }

        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
            AudioManagerSource.I.PlayAsync("SFX_Skill1093_01");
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
            Transform[] paths = _world.Terrain.OffensiveSummonSecondPoints;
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
            // paths must hold at least _lightCount entries. Only the first _lightCount doors are
            // used.
            for (int i = 0; i < _lightCount; i++)
            {
                var door = paths[i].GetComponent<Animator>();
                door.enabled = true;
                door.Play("HunXiGuiLai");
            }
            yield return new WaitForSeconds(2.5f);

            for (int i = 0; i < _lightCount; i++)
            {
                List<string> soldiers = new List<string>();
                //第一个灯是0-2，第二灯是3-5，第三个灯是6-8
                int startIndex = 0;
                // BuffId here holds cumulative end indices into Call. With BuffId [2, 5], lamp 0
                // gets Call[0..1] and lamp 1 gets Call[2..4]. The values must not decrease and
                // must stay within Call.Count.
                if (i > 0)
                {
                    startIndex = SkillConfig.BuffId[i - 1];
                }
                for (int j = startIndex; j < SkillConfig.BuffId[i]; j++)
                {
                    soldiers.Add(SkillConfig.Call[j]);
                }
                CoroutineHelper.Start(summon(paths[i], soldiers));
            }

            // The close delay scales with the lamp count, not with how many soldiers a lamp
            // spawns. For example, 3 lamps close after 4 s even if one lamp has 5 soldiers to
            // spawn.
            yield return new WaitForSeconds(_lightCount * 1f + 1f);

            for (int i = 0; i < _lightCount; i++)
            {
                paths[i].GetComponent<Animator>().Play("HunXiGuiLaiClose");
            }
        }

        private IEnumerator summon(Transform path, List<string> soldiers)
        {
            path.GetComponent<Animator>().enabled = true;
            int i = 0;
            while (i < soldiers.Count)
            {
                // 等待 创建单位的 CD
                float startTime = _world.WorldTime;
                // Paced by the battle's WorldTime, so the battle clock controls the spawn rate.
                while (_world.WorldTime - startTime < _buildDelay)
                {
                    yield return null;
                }
                createSoldier(path, soldiers[i]);
                // GameOver is checked after spawning, so the current soldier is created before the
                // loop stops.
                if (_world.GameOver)
                {
                    break;
                }
                i++;
            }
            yield return new WaitForSeconds(0.25f);
        }

        private void createSoldier(Transform path, string soldierType)
        {
            List<Vector3> pathArr = new List<Vector3>();
            for (int i = 0; i < path.childCount; i++)
            {
                // The first child carrying a CurvyPath supplies both the spawn point and the
                // route.
                var tmp = path.GetChild(i).GetComponent<PelneVik.CurvyPath>();
                if (tmp != null)
                {
                    pathArr = tmp.GetLocalPath();
                    break;
                }
            }

            var SummonSoldier = new SummonSoldier
            {
                pos = pathArr[0],
                Call = soldierType,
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
