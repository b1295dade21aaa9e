/*
 * Applies an aura buff through the alert component. An Offensive soldier whose type is listed in
 * SkillConfig.Call gets this soldier's buff on entering, and loses it on leaving or when this
 * soldier dies; soldierList remembers who received the buff.
 */
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;
using Worlds.Battle.Soldier;

namespace Worlds.Battle
{
    //魔抗-光环
    public class MoKangGuangHuan : SkillComp
    {
        List<SoldierBase> soldierList = new List<SoldierBase>();

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = false;
            Data.AttackType = SkillAttackType.Summon;

            Data.Factions = new List<Faction>() {Faction.Offensive};
        }

        public override void OnAlertComponentInit()
        {
            base.OnAlertComponentInit();
            alertComponent.OnEnter = OnEnter;
            alertComponent.OnExit = OnExit;
        }

        private void OnEnter(SoldierBase soldier)
        {
            // Soldiers whose type is not listed are ignored.
            if (!SkillConfig.Call.Contains(soldier.Config.SoldierType))
            {
                return;
            }

            // If the attack data is null, the soldier is skipped before any buff is added.
            var attackData = CreateBulletAttackData(BallisticType.None, soldier, 0, true);
            if (attackData == null)
            {
                return;
            }

            AddBuffFromSoldier(soldier);
            soldierList.Add(soldier);
        }

        private void OnExit(SoldierBase soldier)
        {
            // Only soldiers that received the buff have buffs from source _body removed.
            if (!soldierList.Contains(soldier))
            {
                return;
            }

            soldier.buffManager.Remove(_body);
        }

        public override void OnDeath()
        {
            base.OnDeath();
            // On death, every remembered soldier loses buffs from this source.
            foreach (var soldierBase in soldierList)
            {
                soldierBase.buffManager.Remove(_body);
            }
        }
    }
}
