/*
 * Runs an instant skill with no animation. It may fire with no enemy present and while moving; it
 * plays a sound, adds its buffs to its own body and finishes its lifecycle within the same call.
 */
using EVLARO.Core;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    public class YinXing : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnMove = true;
        }

        public override void LogicRun()
        {
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1003_01");
            AddBuffFromSoldier(_body);
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}
