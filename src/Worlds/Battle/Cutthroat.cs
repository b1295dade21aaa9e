/*
 * Passive skill that, when its owner is hit, may instantly kill the attacker with the configured
 * probability.
 */
using EVLARO.Core;

namespace Worlds.Battle
{
    /// <summary>
    /// 贪婪的狗贼
    /// </summary>
    public class Cutthroat : SkillComp
    {
        /// <summary>
        /// Each component creates one PRDRandom, and every qualifying hit rolls it against
        /// SkillConfig.Probability.
        /// </summary>
        EVLARO.Core.PRDRandom PRDRandom = new EVLARO.Core.PRDRandom();

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = false;
        }

        public override void BeAttacked(BulletAttackData attackData)
        {
            if (attackData == null || attackData.Origin == null) { return; }
            // There is no kill for a missing, dead or tower-mounted attacker, or for one whose
            // BaseHP[0] is 0.
            if (attackData.Origin.IsDeath || attackData.Origin.IsOnTower || attackData.Origin.Config.BaseHP[0] == 0) { return; }

            if (PRDRandom.MathRandom(SkillConfig.Probability))
            {
                attackData.Origin.OnDeath(_body.SoldierIndex, DeathType.OtherKill, SkillNames.Cutthroat);
            }
        }
    }
}
