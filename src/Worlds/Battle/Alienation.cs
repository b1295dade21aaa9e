/*
 * A passive skill (AutoRun off) that reacts to hits while off cooldown. A single hit larger than
 * Life times max HP kills the body at once. Otherwise, when HP is below that threshold, it applies
 * the first buff and transforms the body into the unit named by the first call config.
 */
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    /// <summary>
    /// 异化核心
    /// </summary>
    public class Alienation : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = false;
        }

        public override void BeAttacked(BulletAttackData attackData)
        {
            if (CdRemain > 0)
            {
                return;
            }
            //濒死触发异化
            if (attackData.Hurt > _body.MaxHP * this.SkillConfig.Life)
            {
                _body.OnDeath(0, DeathType.OtherKill, SkillNames.Alienation);
                return;
            }
            // Example: with Life 0.3 and MaxHP 1000 the threshold is 300. A 350 hit kills the
            // body, while a 100 hit taken at 250 HP transforms it.
            if (_body.HP < _body.MaxHP * this.SkillConfig.Life)
            {
                _body.buffManager.AddFromSoldier(_body, this.ID, this.SkillConfig.BuffId[0]);
                _body.Deformation(this.SkillConfig.GetCallConfig(0).Call);
            }
        }
    }
}
