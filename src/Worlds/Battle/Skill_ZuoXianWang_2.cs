/*
 * Summons soldiers through the terrain's offensive summon points. OnLevelChange caches the call
 * settings, and Cast runs callSkill. callSkill picks distinct random summon points and starts one
 * summon coroutine for each. Each coroutine opens its point's Spine animation, creates soldiers
 * one at a time spaced by world time, and then resets the animation. The animation chain continues
 * to Finish regardless of the summons.
 */
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using Spine.Unity;
using UnityEngine;
using PelneVik;

namespace Worlds.Battle
{
    // 近战技能/骷髅王招兵
    public class Skill_ZuoXianWang_2 : DirectedSkillComp
    {
        private float _buildDelay;
        private int _buildCount;
        private string _soldierID;

        private int _createPointCount;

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
            CallConfig callConfig = SkillConfig.GetCallConfig(0);
            // The point count and the per-point soldier count are both taken from CallNum.
            // Example: a CallNum of 3 opens 3 points that summon 3 soldiers each, 9 in total. The
            // coroutines read these fields while they run, so a level change during a summon
            // affects the soldiers still to come.
            _createPointCount = callConfig.CallNum;
            _soldierID = callConfig.Call;
            _buildDelay = callConfig.CallInterval;
            _buildCount = callConfig.CallNum;
        }

        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));

            AudioManagerSource.I.PlayAsync(string.Format("SFX_Skill2012_01"));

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

        private void callSkill()
        {
            var summonPoints = _world.Terrain.OffensiveSummonPoints;

            // When there are fewer points than required, an error is logged and nothing is
            // summoned at all.
            if (summonPoints.Length < _createPointCount)
            {
                Debug.LogError("召唤起点数小于召唤数");
                return;
            }

            var selects = new List<Transform>();

            for (int i = 0; i < summonPoints.Length && i < _createPointCount; i++)
            {
                Transform point = null;
                // The point is drawn again until an unused one comes up. The length check above
                // guarantees an unused point remains for each pass.
                while (true)
                {
                    point = summonPoints.Random();
                    if (!selects.Contains(point))
                        break;
                }


                selects.Add(point);
                CoroutineHelper.Start(summon(point));
            }
        }

        IEnumerator summon(Transform path)
        {
            var spineAnimator = path.GetComponent<SkeletonGraphic>();
            
            spineAnimator.AnimationState.SetAnimation(0, "Open", false);

            for (int i = 0; i < _buildCount; i++)
            {
                var startTime = _world.WorldTime;
                // Waiting is checked against world time every frame, so each soldier appears
                // _buildDelay world-seconds after the previous step.
                while (_world.WorldTime - startTime < _buildDelay)
                {
                    yield return null;
                }

                createSoldier(path);

                // The check comes after createSoldier, so the soldier for the current step is
                // still created when the game is over.
                if (this._world.GameOver)
                {
                    break;
                }
            }

            yield return new WaitForSeconds(0.25f);
            spineAnimator.AnimationState.SetAnimation(0, "Initial", false);
        }

        void createSoldier(Transform path)
        {
            Vector3 pos = path.position - new Vector3(0, 0, 0);
            // A random child of the summon point supplies the CurvyPath. The soldier is placed at
            // the point's position, with PathID and RoadID 0 and the path index that FindPathIndex
            // finds from index 0.
            var localpos = path.GetChild(Random.Range(0, path.childCount)).GetComponent<CurvyPath>().GetLocalPath();
            var curpathIdx = SoldierBase.FindPathIndex(localpos, pos, 0);
            SummonSoldier sdata = new SummonSoldier()
            {
                pos = pos,
                Call = _soldierID,
                CallNum = 1,
                TerrainPath = localpos,
                PathID = 0,
                RoadID = 0,
                CurPathIdx = curpathIdx
            };
            Summon(sdata);
        }


        void Finish(SoldierAnimState obj)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null));
        }
    }

}
