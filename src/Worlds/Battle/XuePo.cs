/*
 * Heals the body passively. Once the skill is configured, a coroutine adds MaxHP ×
 * SkillConfig.Probability to HP every second until the body dies.
 */
using System.Collections;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    public class XuePo : DirectedSkillComp
    {

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            StartCoroutine(RecoveryHP()); // 开启定时恢复血量
        }

        IEnumerator RecoveryHP()
        {
            while (!_body.IsDeath)
            {
                yield return new WaitForSeconds(1f);
                // For example, MaxHP 1000 and Probability 0.02 give 20 HP per tick; a zero or
                // negative result adds nothing.
                float addHp = _body.MaxHP * this.SkillConfig.Probability;
                if (addHp > 0)
                {
                    _body.HP += addHp;
                }
            }
        }
    }
}
