/*
 * Area buff projectile whose trigger gives the skill's buffs to living soldiers of the skill
 * component's factions and moving types as they enter and removes them as they leave. It lives for
 * KeepTime seconds and then destroys itself; Attack is empty, so the effect comes only through
 * trigger contacts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    /// <summary>
    /// 镇龙排列
    /// </summary>
    public class ZhenLongPaiJu : BulletFX
    {
        private Faction[] AlertFactions;
        private MovingType[] AlertMovingState = new MovingType[0]; //！！！警报状态 默认为空代表不进行警报
        public override void LogicStart()
        {
            AlertFactions = AttackData.SkillComp.Data.Factions.ToArray();
            AlertMovingState = AttackData.SkillComp.Data.MovingTypes.ToArray();
            base.LogicStart();
            StartCoroutine(CallSkill());
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            SoldierBase soldier = collision.GetComponent<SoldierBase>();
            if (soldier != null && soldier.IsDeath == false
                                && Array.Exists(AlertFactions, (f) => f == soldier.Faction)
                                && Array.Exists(AlertMovingState, (a) => a == soldier.MovingType))
            {
                AddBuffFromBullet(soldier);
            }
        }

        /// <summary>
        /// Exit removes the buff ids from any living soldier without the faction or moving-type
        /// filter.
        /// </summary>
        private void OnTriggerExit2D(Collider2D collision)
        {
            SoldierBase soldier = collision.GetComponent<SoldierBase>();
            if (soldier != null && soldier.IsDeath == false)
            {
                foreach (int b in AttackData.SkillConfig.BuffId)
                {
                    soldier.buffManager.Remove(b);
                }
            }
        }

        /// <summary>
        /// Timing uses WaitForSeconds, that is Unity's scaled time, not WorldTime.
        /// </summary>
        IEnumerator CallSkill()
        {
            float delay = AttackData.SkillConfig.KeepTime;
            yield return new WaitForSeconds(delay);
            Destroy(gameObject);
        }


        /// <summary>
        /// Returns early on a null config or target; otherwise adds each buff id with the skill
        /// config ID as the source skill.
        /// </summary>
        public void AddBuffFromBullet(SoldierBase t = null)
        {
            if (AttackData.SkillConfig == null)
            {
                return;
            }

            if (t == null)
            {
                Debug.Log("[Buff]附加Buff的目标为空");
                return;
            }

            foreach (int b in AttackData.SkillConfig.BuffId)
            {
                t.buffManager.AddFromSoldier(AttackData.Origin, AttackData.SkillConfig.ID, b);
            }
        }

        public override void Attack()
        {
        }
    }
}
