/*
 * Heals by the skill's Damage1 times the target's max HP, e.g. 0.2 × 500 = 100, then destroys
 * itself.
 */
using Unity.Mathematics;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    public class ShengGuang : BulletFX
    {
        public override void Attack()
        {
            //根据最大生命值计算治疗量
            float hp = AttackData.SkillConfig.Damage1 * AttackData.Target.MaxHP;
            AttackData.Cure(hp);
            StartCoroutine(Destory(true));
        }
    }
}
