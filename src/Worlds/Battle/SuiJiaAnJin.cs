/*
 * Switches the AttackThrowJin skill's bullet to "AttackThrowJin_Sui" whenever this skill's level
 * changes; AttackThrowJin makes the same check from its side on its own level change.
 */
using Spine;
using Spine.Unity;

namespace Worlds.Battle
{
    /// <summary>
    /// 【随家暗金】
    /// 将飞暗金标的子弹替换为随家暗金子弹
    /// </summary>
    public class SuiJiaAnJin : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
            Data.AutoRun = false;

        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            _body.skillManager.Get(SkillNames.AttackThrowJin).SkillConfig.BulletName = "AttackThrowJin_Sui";
        }
    }
}
