/*
 * Artillery oil shell. When its flight ends, it marks itself as hit and asks the firing tower's
 * ArtilleryTower5Behaviour to create the oil skill at the landing point; Attack then deals area
 * damage there. Targets are filtered by the attacker config's alert factions and moving states,
 * and Invisible is always added. Two talent rolls are made once per shot and shared by all
 * soldiers hit: one decides whether far targets keep full power, the other whether they get the
 * tower buff.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EVLARO.Core;
using System.Linq;

namespace Worlds.Battle.Bullet
{
    public class HuoYou : BulletFX
    {
        Faction[] AlertFactions = null;
        List<MovingType> AlertMovingState = new List<MovingType>();

        public override void LogicStart()
        {
            base.LogicStart();
            AlertFactions = AttackData.Origin.Config.AlertFactions;
            AlertMovingState = AttackData.Origin.Config.AlertMovingState.ToList();
            AlertMovingState.Add(MovingType.Invisible);
        }

        public override void BeforeMoveEnd()
        {
            Hit = true;
            // The cast needs the origin's tower behaviour to be ArtilleryTower5Behaviour; any
            // other behaviour gives null here.
            var i = AttackData.Origin.TowerBase.TowerBehaviour as ArtilleryTower5Behaviour;
            i.CreatHuoYouSkill(AttackData, transform.position);
        }

        public override void Attack()
        {
            Vector3 skillc = transform.position;
            _world.Messenger.Broadcast(BattleWorldMsgID.ArtilleryTowerAttack, skillc);
            // The shell is hidden during the area pass and reactivated before its destruction
            // coroutine starts, since Unity only runs coroutines on active objects.
            Hide();
            SkillConfig sconfig = AttackData.SkillConfig;
            float range = sconfig.DamageRange;
            Vector3 size = new Vector3(2 * range, 2 * range / EllipseCollider2D.W_H);
            Collider2D[] hitArr = Physics2D.OverlapCapsuleAll(skillc, size, CapsuleDirection2D.Horizontal, 0);

            float dizziness_percent = _world.BattleTalentConfig.ArtilleryTowerDizziness;
            float p1 = _world.BattleTalentConfig.Skill_ArtilleryAttackAttenuation;
            // With probability p1 the factor is 1.0, otherwise Damage2. Only soldiers outside the
            // near zone receive it.
            float cut_1_factor = UnityEngine.Random.Range(0, 1f) < p1 ? 1.0f : sconfig.Damage2;
            // One roll for the whole blast: either every qualifying soldier may get the tower
            // buff, or none does.
            bool add_Buff_Falger = UnityEngine.Random.Range(0, 1f) < dizziness_percent;

            List<SoldierBase> soldierL = new List<SoldierBase>();

            foreach (var hit in hitArr)
            {
                SoldierBase soldier = hit.GetComponent<SoldierBase>();

                if (soldier != null && !soldier.IsDeath
                    && Array.Exists(AlertFactions, (f) => { return f == soldier.Faction; })         //阵营限制
                    && AlertMovingState.Contains(soldier.MovingType)                                //移动类型
                    && !soldierL.Contains(soldier))                                                 //避免重复伤害
                {
                    soldierL.Add(soldier);
                }
            }

            foreach (var i in soldierL)
            {
                // Each target gets fresh parabola attack data from the skill component; without a
                // skill component, the soldier is skipped.
                BulletAttackData bullect1_data = AttackData.SkillComp?.CreateBulletAttackData(BallisticType.Parabola);
                if (bullect1_data == null)
                {
                    continue;
                }
                bullect1_data.Target = i;

                //越近伤害越高
                var distance = (skillc - i.transform.position).magnitude;
                // The near zone is range times Damage1. Example: range 100 and Damage1 0.5 put
                // soldiers more than 50 away under the factor.
                if (distance > range * sconfig.Damage1)
                {
                    bullect1_data.PowerAddPercent = cut_1_factor;
                }

                bullect1_data.GeneralAttack();
                // The buff is added only if the roll succeeded and the attack was neither dodged
                // nor met invincibility.
                if (!bullect1_data.Dodge && !bullect1_data.Invincible && add_Buff_Falger)
                {
                    bullect1_data.SkillComp.AddBuffFromTower(i);
                }
            }

            gameObject.SetActive(true);
            StartCoroutine(Destory(false));
        }
    }
}
