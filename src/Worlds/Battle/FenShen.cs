/*
 * Lets a soldier split into copies twice over its life. Taking a hit at or below half HP arms the
 * first split, and at or below a quarter HP arms the second; CanRun simply reports whether a split
 * is armed. Running the skill plays ready, cast and finish animations. On a cast frame event it
 * summons one soldier per configured call type at the "BeBorn1", "BeBorn2" and following bones,
 * each on a random offensive path of the same road. Each copy receives the current HP and the
 * current isFirst/isSecnd flags, so splits already spent stay spent for it.
 */
using EVLARO.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using PelneVik;

namespace Worlds.Battle
{

    public class FenShen : DirectedSkillComp
    {
        /// <summary>
        /// Set by BeAttacked, read by CanRun, and cleared when LogicRun starts a cast.
        /// </summary>
        private bool isCan = false;

        /// <summary>
        /// Public so onCallMercenary can pass the spent-split state on to summoned copies; isSecnd
        /// plays the same role for the quarter-HP split.
        /// </summary>
        public bool isFirst = true;

        public bool isSecnd = true;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            // The trigger is damage taken, not a target, so the skill may run automatically while
            // moving or with no enemy around.
            Data.AutoRun = true;
            Data.AttackType = SkillAttackType.Summon;
            Data.Order = 10;
            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnMove = true;
        }

        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Cast));
            // Clearing the flag makes CanRun report false until another HP threshold arms a split.
            isCan = false;
        }

        private void Cast(SoldierAnimState state)
        {
            _body.SpineController.OnFrameEvent = onFrameEvent;
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
        }

        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null, false);
        }

        public override void BeAttacked(BulletAttackData attackData)
        {
            // Hits taken while the skill is on cooldown never arm a split.
            if (CdRemain > 0) return;
            // Example with MaxHP 1000: a hit leaving HP at 400 arms the first split. A hit leaving
            // HP at 200 arms the second split while it is still available. The quarter check comes
            // first, so one hit from full HP down to 200 spends the second split and leaves
            // isFirst true for a later hit.
            if (_body.HP <= _body.MaxHP * 0.5f)
            {
                //分身
                if (_body.HP <= _body.MaxHP * 0.25f && isSecnd)
                {
                    isCan = true;
                    isSecnd = false;
                    return;
                }
                if (isFirst)
                {
                    isCan = true;
                    isFirst = false;
                }
            }
        }

        public override bool CanRun()
        {
            return isCan;
        }

        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            // One summon per Call entry: entry i spawns at the x of bone BeBorn{i+1}, at the
            // body's y and at z 0.
            for (int i = 0; i < SkillConfig.Call.Count; i++)
            {
                bool flag = false;
                //分身三个点位BeBorn1，BeBorn2，BeBorn3
                onCallMercenary(SkillConfig.Call[i], new Vector3(_body.GetBoneNodePos($"BeBorn{i + 1}", ref flag).x, _body.transform.position.y, 0));
            }
        }

        private void onCallMercenary(string soldierType, Vector3 pos)
        {
            if (!GlobalConfig.SoldierConfigs.ContainsKey(soldierType))
            {
                Debug.LogError("找不到怪物配置, soldierID:" + soldierType);
                return;
            }

            // The copy's route is a random offensive path picked by randomDrawLine for the body's
            // road.
            CurvyPath curvyPath = randomDrawLine();
            int idx = curvyPath.transform.GetSiblingIndex();
            List<Vector3> path = curvyPath.GetLocalPath();

            var data = new SummonSoldier
            {
                pos = pos,
                Call = soldierType,
                CallNum = 1,
                TerrainPath = path,
                PathID = curvyPath.transform.GetSiblingIndex(),
                RoadID = this._world.Part<SoldierBuilderManager>().GetRoadID(idx),
                CurPathIdx = SoldierBase.FindPathIndex(path, pos),
                playIdleAnima = true
            };
            var soldiers = Summon(data);
            // Takes the first summoned soldier and gives it the original's current HP, so a split
            // does not restore health.
            soldiers[0].HP = _body.HP;

            // When the copy has this skill, the copy inherits the split flags as they stand at
            // this frame.
            var skill = soldiers[0].skillManager.Get(SkillNames.FenShen) as FenShen;
            skill.isFirst = isFirst;
            skill.isSecnd = isSecnd;

            bool flag = false;
            // Runs once for every summoned copy and moves the body to the x of bone BeBorn2 each
            // time. The path index is then recomputed, so movement resumes from the nearest point
            // on the body's own path.
            _body.transform.position = new Vector3(_body.GetBoneNodePos($"BeBorn{2}", ref flag).x, _body.transform.position.y, 0);
            _body.moveComponent.CurPathIdx = SoldierBase.FindPathIndex(_body.TerrainPath, _body.transform.position);

        }


        /// <summary>
        /// 随机路线
        /// </summary>
        /// <returns></returns>
        private CurvyPath randomDrawLine()
        {
            // Matching is a substring test, so RoadID 3 selects any offensive path whose name
            // contains "_3".
            string indexStr = "_" + _body.RoadID;
            List<Transform> curPaths = new List<Transform>();
            foreach (Transform temp in this._world.Terrain.OffensivePaths)
            {
                if (temp.name.IndexOf(indexStr) != -1)
                {
                    curPaths.Add(temp);
                }
            }
            return curPaths.Random().GetComponent<CurvyPath>();
        }

    }
}
