/*
 * Single-use summoning skill for an imprisoned body. LogicRun chains the Ready, Charge, Cast and
 * Finish animations, and when Finish ends the body dies. Each Resurrection frame event during Cast
 * summons soldiers onto a random line of road _roadID, taking the next Call and CallNum entries in
 * turn.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class SheepskinRaft : DirectedSkillComp
    {
        /// <summary>
        /// Road that a random line is drawn from; the field is public, so a serialized value
        /// replaces the 2.
        /// </summary>
        public int _roadID = 2;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnImprison = true;
            _body.IsImprison = true;
            _body.battleRenderHeight.RenderType = RenderType.桥下兵;
        }
        /// <summary>
        /// Index into Call and CallNum; it advances once per successful summon and is never reset,
        /// so both lists need an entry for each Resurrection event.
        /// </summary>
        private int runIndex;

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
            _body.SpineController.OnFrameEvent = OnFrameEvent;
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
        }
        
        private void OnFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj != SpineAnimFrameEventName.Resurrection) return;

            var curvyPath = _world.Terrain.RandomLine(_roadID);
            if (curvyPath == null)
            {
                // A failed pick logs the error and returns without advancing runIndex.
                UnityEngine.Debug.LogError($"[SheepskinRaft]道路{_roadID}中随机路线失败");
                return;
            }
            var localPath =curvyPath.GetLocalPath();
            // The line's position among its siblings serves as the path ID, which
            // SoldierBuilderManager maps to a road ID.
            int pathId = curvyPath.transform.GetSiblingIndex();
            int roadId = _world.Part<SoldierBuilderManager>().GetRoadID(pathId);
            //获取兵种出生点
            Vector3 summonPos = localPath[0];
            SummonSoldier summonSoldier = new SummonSoldier()
            {
                pos = summonPos,
                Call = SkillConfig.Call[runIndex],
                CallNum = SkillConfig.CallNum[runIndex],
                TerrainPath = localPath,
                PathID = pathId,
                RoadID = roadId,
                CurPathIdx = 0,
                IsSummonSoldier = false
            };

            Summon(summonSoldier);

            runIndex++;
        }


        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, SelfDestruction);
        }

        private void SelfDestruction(SoldierAnimState state) 
        {
            _body.OnDeath(0, DeathType.TowerSell, ID);
        }
    }
}
