/*
 * Explodes when its soldier dies. AfterDeath plays a sound and hits every soldier of the skill's
 * factions and moving types within an ellipse of DamageRange around the body's position with
 * Damage1. It then clears the body's current skill.
 */
using UnityEngine;

namespace Worlds.Battle
{
    //炸包
    public class XiaoZiBao : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.None;
        }

        public override void AfterDeath()
        {
            CastHit(SoldierAnimState.SkillDeath);
        }

        void CastHit(SoldierAnimState state)
        {
            EVLARO.Core.MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync("SFX_Skill1053_01");
            Faction[] aleardFactions = Data.Factions.ToArray();
            MovingType[] movingTypes = SkillConfig.MovingTypes.ToArray();
            SoldierBase[] soldiers = AttackCompute.OverlapEllipseSoldier(SkillConfig.DamageRange, _body.transform.position, aleardFactions, movingTypes).ToArray();
            foreach (var item in soldiers)
            {
                BulletAttackData bulletAttackData = new BulletAttackData
                {
                    Target = item,
                    Skill=SkillNames.XiaoZiBao,
                    SkillConfig = SkillConfig,
                    NightDamageReduction=false
                };
                // Each record carries the skill name and its SkillConfig, with night damage
                // reduction off.
                bulletAttackData.SkillAttack(SkillConfig.Damage1, false, false);
            }
            // CurrentSkill is cleared only after every target in range has been hit.
            _body.skillManager.CurrentSkill = null;
        }
    }
}
