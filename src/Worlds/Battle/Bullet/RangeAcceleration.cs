/*
 * Area buff effect. Once at start, it gives the skill's buffs to each living soldier of the
 * skill's factions and moving types inside a capsule around the start position. Soldiers already
 * carrying the first configured buff id are skipped. It then waits KeepTime and removes itself.
 */
using System;
using System.Collections;
using UnityEngine;
using EVLARO.Core;
using System.Linq;

namespace Worlds.Battle.Bullet
{
    public class RangeAcceleration : BulletFX
    {
        Faction[] AlertFactions = null;
        MovingType[] AlertMovingState = new MovingType[0];

        public override void LogicStart()
        {
            AlertFactions = AttackData.SkillComp.Data.Factions.ToArray();
            AlertMovingState = AttackData.SkillComp.Data.MovingTypes.ToArray();
            base.LogicStart();
            StartCoroutine(CallSkill());
        }
        IEnumerator CallSkill()
        {
            Vector3 skillc = AttackData.StartPos;
            SkillConfig sconfig = AttackData.SkillConfig;
            float range = sconfig.DamageRange;
            float KeepTime = AttackData.SkillConfig.KeepTime;
            // Width is twice DamageRange and height is the width over W_H: range 50 gives 100 by
            // 100 / W_H.
            Vector3 size = new Vector3(2 * range, 2 * range / EllipseCollider2D.W_H);
            Collider2D[] hitArr = Physics2D.OverlapCapsuleAll(skillc, size, CapsuleDirection2D.Horizontal, 0);

            foreach (var hit1 in hitArr)
            {
                SoldierBase soldier = hit1.GetComponent<SoldierBase>();

                if (soldier != null && !soldier.IsDeath
                    && Array.Exists(AlertFactions, (f) => { return f == soldier.Faction; }) //阵营限制
                    && Array.Exists(AlertMovingState, (a) => { return a == soldier.MovingType; }) //行为限制
                    && !soldier.buffManager.HaveBuffId(sconfig.BuffId[0])) //Buff限制：部分技能buff不生效防止伤害太高
                {
                    AddBuffFromBullet(soldier);
                }

            }
            //攻击范围一次性的
            yield return new WaitForSeconds(KeepTime);
            Destroy(this.gameObject);
        }
        /// <summary>
        /// Adds every configured buff id to the soldier, attributed to the caster and tagged with
        /// the config id. A null config or soldier adds nothing.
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
            foreach (var buffId in AttackData.SkillConfig.BuffId)
            {   //这一步会把BuffID写入SoldierBase
                t.buffManager.AddFromSoldier(AttackData.Origin, AttackData.SkillConfig.ID, buffId);
            }
        }
    }
}
