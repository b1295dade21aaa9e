/*
 * Turns nearby corpses into new soldiers. CanRun scans the world's corpse list for corpses that
 * the alert component tracks, whose config name equals the skill's Corpse setting and whose death
 * info is still in state None, and caches them. On cast, each cached corpse is marked
 * InResurrection and plays its revive animation. When that animation ends, the corpse is marked
 * AfterResurrection and one soldier of the call config's type is summoned from the corpse's
 * position and path state. OnLevelChange must have loaded callConfig before CanRun runs, because
 * the scan reads it.
 */
using EVLARO.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 复活
    /// </summary>
    public class FuHuo : DirectedSkillComp
    {
        /// <summary>
        /// Reloaded from the first call entry on every level change; it supplies the summoned type
        /// and the per-cast corpse limit.
        /// </summary>
        CallConfig callConfig;

        /// <summary>
        /// Filled by CanRun and used by TrySummon during the same run.
        /// </summary>
        List<SoldierBase> corpses; //尸体

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.TriggerOnNoEnemy = true;
            Data.AttackType = SkillAttackType.Summon;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            callConfig = SkillConfig.GetCallConfig(0);
        }

        public override void OnAlertComponentInit()
        {
            // Only Offensive-faction soldiers are watched, and FindCorpses accepts a corpse only
            // if it is among the watched targets.
            alertComponent.AlertFactions = new Faction[]
            {
                Faction.Offensive
            };
        }

        public override bool CanRun()
        {
            corpses = FindCorpses();
            // The skill can run only when at least one eligible corpse was found.
            return corpses.Count > 0;
        }


        public override void LogicRun()
        {
            Data.SetOrderByAttackType();
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        private void Cast(SoldierAnimState state)
        {
            TrySummon();
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
        }

        private void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null));
        }


        private List<SoldierBase> FindCorpses()
        {
            List<SoldierBase> soldiers = new List<SoldierBase>();
            var enemies = _world.Part<DataManager>().Corpses;
            foreach (var soldier in enemies.Values)
            {
                // The count is checked before adding, so the list can hold CallNum + 1 corpses.
                // For example, with CallNum 2 a third corpse is added before the loop stops.
                if (soldiers.Count > callConfig.CallNum)
                {
                    break;
                }
                if (alertComponent.Targets.Find(i => i == soldier.SoldierIndex) != -1)
                {
                    if (soldier.Config.Name == SkillConfig.Corpse)
                    {
                        SoldierDeathInfoComp deathInfoComp = soldier.transform.GetComponent<SoldierDeathInfoComp>();
                        // Corpses already being revived, or already revived, are skipped, so a
                        // corpse is not picked twice.
                        if (deathInfoComp != null && deathInfoComp.CorpseState == CorpseState.None)
                        {
                            soldiers.Add(soldier);
                        }
                    }
                }
            }
            return soldiers;
        }

        private void TrySummon()
        {
            foreach (var soldier in corpses)
            {
                string str = soldier.IsDeath ? "已死" : "存活";
                Debug.Log(string.Format("[FuHuo]{0},index:{1}", str, soldier.SoldierIndex));
               
                //添加复活动画，复活动画期间去掉刷新血条功能
                SoldierDeathInfoComp deathInfo = soldier.transform.GetComponent<SoldierDeathInfoComp>();
                
                // The state is set before the animation starts, so a scan during the revive no
                // longer treats this corpse as eligible.
                deathInfo.CorpseState = CorpseState.InResurrection;
                soldier.SpineController.Play(SoldierAnimState.Revive, ID, Level, () =>
                {
                    //复活动画结束，播放创建出来
                    deathInfo.CorpseState = CorpseState.AfterResurrection;     
                    // Calls the private overload that takes a corpse, not the base Summon that
                    // takes summon data.
                    Summon(soldier);
                });
            }
        }

        private void Summon(SoldierBase corpse)
        {
            // A missing soldier config logs and skips this corpse's summon; its state stays
            // AfterResurrection.
            if (!GlobalConfig.SoldierConfigs.ContainsKey(callConfig.Call))
            {
                Debug.Log("[Summon]没有" + callConfig.Call + "的配置");
                return;
            }

            // The new soldier starts at the corpse's local position and path index, so it carries
            // on from where the corpse fell.
            var data = new SummonSoldier
            {
                pos = corpse.LocalPos,
                Call = callConfig.Call,
                CallNum = 1,
                TerrainPath = corpse.TerrainPath,
                PathID = corpse.PathID,
                RoadID = corpse.RoadID,
                CurPathIdx = corpse.moveComponent.CurPathIdx,
            };
            Summon(data);

            corpse.SpineController.OnPlayEnd = null;
        }

    }
}
