/*
 * Deals the skill's Damage1 through the attack data on attack, then starts Destory with false.
 */
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    public class SuoMingZhou : BulletFX
    {
        public override void Attack()
        {
            AttackData.SkillAttack(AttackData.SkillConfig.Damage1);
            StartCoroutine(Destory(false));
        }
    }
}
