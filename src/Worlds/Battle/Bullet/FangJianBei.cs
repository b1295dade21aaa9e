/*
 * Area strike started from LogicStart. After a 0.01 s wait, CallSkill scans an elliptical area at
 * the bullet's position once. It deals Damage1 to each living soldier with nonzero BaseHP[0] that
 * matches the skill component's factions and moving types, and applies the first buff id credited
 * to the shooter. It then waits KeepTime seconds and runs Destory(true) as a nested coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Worlds.Battle.Bullet
{
    public class FangJianBei : BulletFX
    {
        MovingType[] AlertMovingState = new MovingType[] { };

        Faction[] AlertFactions;

        public override void LogicStart()
        {
            AlertFactions = AttackData.SkillComp.Data.Factions.ToArray();
            AlertMovingState = AttackData.SkillComp.Data.MovingTypes.ToArray();
            base.LogicStart();
            StartCoroutine(CallSkill());
        }

        private IEnumerator CallSkill()
        {
            yield return new WaitForSeconds(0.01f);

            Vector3 bulltePos = transform.position;

            var SkillConfig = AttackData.SkillConfig;

            float _boomRadius = SkillConfig.DamageRange;
            float time = SkillConfig.KeepTime;

            // The ellipse is 2×DamageRange wide, with its height divided by EllipseCollider2D.W_H.
            var collider = Physics2D.OverlapCapsuleAll(bulltePos, new Vector2(2 * _boomRadius, 2 * _boomRadius / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
            foreach (var collider2D in collider)
            {
                var soldier = collider2D.GetComponent<SoldierBase>();
                if (soldier != null 
                    && !soldier.IsDeath 
                    && soldier.Config.BaseHP[0] != 0
                    && System.Array.Exists(AlertFactions, f => f == soldier.Faction)
                    && System.Array.Exists(AlertMovingState, a => a == soldier.MovingType))
                {
                    // Fresh attack data is built with NightDamageReduction set to false, alongside
                    // the target and the FangJianBei skill name.
                    BulletAttackData attackData = new BulletAttackData()
                    {
                        Target = soldier,
                        Skill = SkillNames.FangJianBei,
                        NightDamageReduction = false
                    };
                    attackData.SkillAttack(SkillConfig.Damage1);
                    // Only BuffId[0] is applied, attributed to the shooter under the FangJianBei
                    // skill.
                    soldier.buffManager.AddFromSoldier(AttackData.Origin, SkillNames.FangJianBei, SkillConfig.BuffId[0]);
                }
            }

            yield return new WaitForSeconds(time);

            // Yielding the iterator makes Unity run the base teardown as a nested coroutine, so
            // CallSkill ends only after it finishes.
            yield return  Destory(true);
        }

        /// <summary>
        /// 攻击
        /// </summary>
        public override void Attack()
        {
        }
    }
}
