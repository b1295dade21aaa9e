/*
 * Summon skill that plays the Ready and Cast animations, then spawns CallNum soldiers one at a
 * time from ResurrectionPos. Each summoned soldier follows a randomly chosen offensive path of the
 * caster's road. OnLevelChange caches the first call config, which summon reads, so it must run
 * before the SkillAttack frame event. Summoning stops early if the caster is gone or dead, and the
 * life cycle finishes when the loop ends.
 */
using EVLARO.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelneVik;

namespace Worlds.Battle
{
    // 傀儡

    public class KuiLeiZhaoHuan : DirectedSkillComp
    {
        public GameObject Prefab;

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
            // Cached here; summon reads the summoned type, count and interval from it.
            callConfig = SkillConfig.GetCallConfig(0);
        }

        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Cast));
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1004_01");
        }

        private void Cast(SoldierAnimState state)
        {
            _body.SpineController.OnFrameEvent = this.onFrameEvent;
            // The Cast animation ends with a no-op, and the summon coroutine drives the rest.
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, (SoldierAnimState s) => { return; }));
        }

        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                CoroutineHelper.Start(summon());
            }
        }
        private IEnumerator summon()
        {
            int i = 0;
            while (i < callConfig.CallNum)
            {
                if (_body == null || _body.IsDeath)
                {
                    break;
                }
                // The path is chosen before the interval wait, and each summoned soldier starts at
                // the caster's current path index.
                var path = randomDrawLine();
                var siblingIndex = path.transform.GetSiblingIndex();
                var summonSoldier = new SummonSoldier
                {
                    pos = ResurrectionPos,
                    Call = callConfig.Call,
                    CallNum = 1,
                    TerrainPath = path.GetLocalPath(),
                    PathID = path.transform.GetSiblingIndex(),
                    RoadID = _world.Part<SoldierBuilderManager>().GetRoadID(siblingIndex),
                    CurPathIdx = _body.moveComponent.CurPathIdx,
                    playIdleAnima = true,
                };

                float startTime = _world.WorldTime;
                // Example: CallNum 3 and CallInterval 1 summon at about 1, 2 and 3 seconds of
                // world time after the frame event.
                while (_world.WorldTime - startTime < callConfig.CallInterval)
                {
                    yield return null;
                }
                this.Summon(summonSoldier);
                i++;
            }
            // Also reached when the caster dies partway through the loop.
            this.TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
            yield break;
        }

        /// <summary>
        /// 获取随机的路线
        /// </summary>
        /// <returns></returns>
        private CurvyPath randomDrawLine()
        {
            // A path matches when its name contains an underscore followed by the caster's road
            // ID.
            var roadId = "_" + _body.RoadID.ToString();
            var lstLines = new List<Transform>();
            foreach (Transform item in _world.Terrain.OffensivePaths)
            {
                if (item.name.IndexOf(roadId) != -1)
                {
                    lstLines.Add(item);
                }
            }
            var line = lstLines.Random();
            return line.GetComponent<CurvyPath>();
        }
    }
}
