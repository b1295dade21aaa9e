/*
 * Each time this body's attack kills another unit, the body regains MaxHP × Damage1 HP and a debug
 * line is logged.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;


namespace Worlds.Battle
{
    public class XueYingKuangDao : DirectedSkillComp
    {
        public override void OnAttackOtherDeath(BulletAttackData attackData)
        {
            base.OnAttackOtherDeath(attackData);
            //回复血量
            _body.HP += _body.MaxHP * this.SkillConfig.Damage1;
            Debug.Log($"血饮狂刀 触发 {attackData.Skill}");
        }
    }
}
