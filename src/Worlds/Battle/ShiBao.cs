/*
 * When the soldier dies, every soldier listed in the alert component's targets gets a
 * straight-line (Beline) skill attack for Damage1. If there are no targets, nothing happens.
 */
using System.Collections.Generic;
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    // 示爆
    public class ShiBao : DirectedSkillComp
    {
        public override void OnDeath()
        {
            List<SoldierBase> soldiers = _world.Part<DataManager>().GetSoldiers(alertComponent.Targets);
            if (soldiers.Count == 0)
            {
                return;
            }
            foreach (SoldierBase item in soldiers)
            {
                BulletAttackData attackData = CreateBulletAttackData(BallisticType.Beline,item);

                attackData.SkillAttack(SkillConfig.Damage1, true, false);
            }
        }
    }
}
