/*
 * Fireball area effect. After a fixed 0.8 second delay, it damages every living offensive soldier
 * of a moving type the skill targets inside a horizontal capsule around its position, then removes
 * itself two seconds later. LogicStart fills the moving-type filter before CallSkill starts,
 * because the coroutine reads it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using System.Linq;

namespace Worlds.Battle.Bullet
{
    public class HuoQiu : BulletFX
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
            //修正特效生成位置
            if (AttackData.Target == null)
            {
                var skill = (ShenShouShiHuo)AttackData.SkillComp;
                this.transform.position = skill.targetPos;
            }
            AudioManagerSource.I.PlayAsync("SFX_Skill1107_02");
            yield return new WaitForSeconds(0.8f);
            SkillConfig sconfig = AttackData.SkillConfig;
            float damage = sconfig.DamageRange;
            float startTime = _world.WorldTime;
            List<SoldierBase> SoldierList = new List<SoldierBase>();
            Vector3 pos = transform.position;
            // Width is twice DamageRange and height is that width divided by
            // EllipseCollider2D.W_H, so DamageRange 100 gives width 200 and height 200 / W_H.
            Vector3 size = new Vector3(2 * damage, 2 * damage / EllipseCollider2D.W_H);

            Collider2D[] hits = Physics2D.OverlapCapsuleAll(pos, size, CapsuleDirection2D.Horizontal, 0);

            //攻击选区
            foreach (var hit in hits)
            {
                SoldierBase soldier = hit.GetComponent<SoldierBase>();

                if (soldier != null && !soldier.IsDeath
                    && soldier.Faction == Faction.Offensive //阵营限制
                    && Array.Exists(AlertMovingState, (a) => { return a == soldier.MovingType; }))
                {
                    // Each soldier gets its own attack data tagged ShenShouShiHuo and takes
                    // Damage1 as skill damage.
                    BulletAttackData BAD = new BulletAttackData()
                    {
                        Target = soldier,
                        Origin = AttackData.Origin,
                        Skill = SkillNames.ShenShouShiHuo
                    };
                    BAD.SkillAttack(sconfig.Damage1);
                }
            }

            yield return new WaitForSeconds(2);
            Destroy(this.gameObject);
        }
        public override void Attack() { }
    }
}
