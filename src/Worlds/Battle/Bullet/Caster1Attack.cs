/*
 * Mage tower shot that, on impact, rolls CasterTowerResistanceImmunity to set resistance immunity,
 * runs a normal attack and starts its teardown.
 */
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    /// <summary>
    /// 法师塔攻击
    /// </summary>
    public class Caster1Attack : BulletFX
    {
        public override void Attack()
        {
            AttackData.ResistanceImmunity = UnityEngine.Random.Range(0, 1f) < _world.BattleTalentConfig.CasterTowerResistanceImmunity;
            AttackData.GeneralAttack();
            StartCoroutine(Destory(false));
        }
    }
}
