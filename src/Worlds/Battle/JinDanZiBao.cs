/*
 * Explodes when its soldier dies. AfterDeath plays a sound and damages every soldier of the
 * skill's factions and moving types within an ellipse of DamageRange. It then hides the graphic's
 * shadow child when one exists and clears the body's current skill.
 */
using UnityEngine;

namespace Worlds.Battle
{
    //金弹炸暴
    public class JinDanZiBao : DirectedSkillComp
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
            // The centre is the body's x, the body's y raised by GraphicOffset.y, and z set to 0,
            // rather than the transform position as it stands.
            SoldierBase[] soldiers = AttackCompute.OverlapEllipseSoldier(SkillConfig.DamageRange, new Vector3(_body.transform.position.x, _body.transform.position.y + _body.Config.GraphicOffset.y, 0), aleardFactions, movingTypes).ToArray();

            foreach (var item in soldiers)
            {
                BulletAttackData bulletAttackData = new BulletAttackData
                {
                    Target = item,
                    Skill=SkillNames.JinDanZiBao,
                    SkillConfig = SkillConfig,
                    NightDamageReduction=false
                };
                bulletAttackData.SkillAttack(SkillConfig.Damage1, false, false);
            }

            // Find returns null when the graphic has no child named shadow, hence the check before
            // hiding it.
            Transform shadow = _body.SpineController.Graphic.transform.Find("shadow");
            if (shadow != null)
            {
                shadow.gameObject.SetActive(false);
            }
            _body.skillManager.CurrentSkill = null;
        }
    }
}
