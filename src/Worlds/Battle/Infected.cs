/*
 * When the owner is hit, puts the skill's first buff on the attacking soldier. Nothing happens
 * when the attack data or its origin is null, or when the attacker is dead, on a tower, or has a
 * first-level BaseHP of zero. AutoRun is off, so BeAttacked is the only trigger in this class.
 */
using UnityEngine;

namespace Worlds.Battle
{
    public class Infected : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = false;
        }

        public override void BeAttacked(BulletAttackData attackData)
        {
            if (attackData == null || attackData.Origin == null)
                return;

            if (attackData.Origin.IsDeath || attackData.Origin.IsOnTower
                || attackData.Origin.Config.BaseHP[0] == 0)
                return;

            attackData.Origin.buffManager.AddFromSoldier(_body, ID, SkillConfig.BuffId[0]);
        }
    }
}
