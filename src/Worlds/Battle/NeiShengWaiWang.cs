/*
 * Runs automatically and gives the skill's buffs to soldiers of the body's own faction while they
 * are inside its alert area, removing them when they leave. The component deactivates itself when
 * its soldier dies.
 */
using System.Collections.Generic;

namespace Worlds.Battle
{
    //内生外亡
    public class NeiShengWaiWang : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            // 自动执行
            Data.AutoRun = true;
            // 攻击类型
            Data.AttackType = SkillAttackType.None;
            // This replaces the faction list set by the base config, so only the body's own
            // faction is affected.
            Data.Factions = new List<Faction> { _body.Faction };
        }

        public override void OnAlertComponentInit()
        {
            // Without an alert component, no enter or exit callbacks are hooked, so no buffs are
            // ever applied.
            if (alertComponent == null)
                return;
            this.alertComponent.OnEnter = OnEnter;
            this.alertComponent.OnExit = OnExit;
        }

        void OnEnter(SoldierBase soldier)
        {
            foreach (var buffId in SkillConfig.BuffId)
            {
                soldier.buffManager.AddFromSoldier(soldier, SkillConfig.ID, buffId);
            }
        }

        void OnExit(SoldierBase soldier)
        {
            foreach (var buffId in SkillConfig.BuffId)
            {
                // Removal is by buff id, with one call per configured buff.
                soldier.buffManager.Remove(buffId);
            }
        }
        public override void OnDeath()
        {
            this.gameObject.SetActive(false);
        }



    }
}
