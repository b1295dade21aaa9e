/*
 * Delayed area blow. LogicStart reads moving types from the skill component's data and starts
 * CallSkill. After 0.2 s, CallSkill hits every living Offensive soldier of an allowed moving type
 * inside a square around the bullet. Each hit uses fresh attack data tagged DuiDuiPeng and deals
 * Damage1, and the object is destroyed 2 s later. Attack is empty, so the coroutine does all the
 * work.
 */
using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Worlds.Battle.Bullet
{
    public class DuiDuiPeng : BulletFX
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
            yield return new WaitForSeconds(0.2f);

            Vector3 bulltePos = transform.position;
            // Against a flying target, the centre is lowered by 120 units on y before scanning.
            if (AttackData.TagetIsFly)
            {
                bulltePos = bulltePos - new Vector3(0, 120, 0);
            }

            var SkillConfig = AttackData.SkillConfig;
            float _boomRadius = SkillConfig.DamageRange;
            // The box side is 2×range, so it reaches a full range from the
            // centre.
            var collider = Physics2D.OverlapBoxAll(bulltePos, new Vector2(_boomRadius * 2f, _boomRadius * 2f), 0);
            foreach (var collider2D in collider)
            {
                var soldier = collider2D.GetComponent<SoldierBase>();
                // The faction is fixed to Offensive here, and matches are not deduplicated, so
                // each matching collider triggers its own hit.
                if (soldier != null
                    && !soldier.IsDeath
                    && soldier.Faction == Faction.Offensive
                    && System.Array.Exists(AlertMovingState, a => a == soldier.MovingType))
                {
                    // The attack data is built directly, not through the skill component, with
                    // only Target and Skill set.
                    BulletAttackData attackData = new BulletAttackData()
                    {
                        Target = soldier,
                        Skill = SkillNames.DuiDuiPeng
                    };
                    attackData.SkillAttack(SkillConfig.Damage1);
                }
            }

            yield return new WaitForSeconds(2f);

            UnityEngine.Object.Destroy(gameObject);
        }

        /// <summary>
        /// 攻击
        /// </summary>
        public override void Attack()
        {
        }
    }
}
