/*
 * Deals area damage around the caster whenever the battle messenger broadcasts Hero_JianZhenHit.
 * The handler starts the finish animation, then hits every soldier of the skill's factions and
 * moving types inside an ellipse of DamageRange centred on the body's current position. When that
 * animation ends, the skill stops and the enemy component's ridicule is removed. The listener is
 * unregistered on death.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using EVLARO.Core;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    //剑气击打
    public class JianQiHit : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
            _world.Messenger.Add(BattleWorldMsgID.Hero_JianZhenHit, SkillCast,10);
        }

        private void SkillCast(object obj)
        {
            // The finish animation starts before damage is applied, and SkillEnd runs only when it
            // completes.
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, SkillEnd, false);
            CastHit(_body.transform.position);
        }

        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames arg2)
        {

        }

        void CastHit(Vector3 point)
        {
            Faction[] aleardFactions = Data.Factions.ToArray();
            MovingType[] movingTypes = SkillConfig.MovingTypes.ToArray();
            SoldierBase[] soldiers = AttackCompute.OverlapEllipseSoldier(SkillConfig.DamageRange, point, aleardFactions, movingTypes).ToArray();
            foreach (var item in soldiers)
            {
                BulletAttackData bulletAttackData = new BulletAttackData
                {
                    Target = item,
                    Skill = SkillNames.JianQiHit,
                    NightDamageReduction = false
                };
                // Each target gets its own attack record with NightDamageReduction off, and takes
                // Damage1 through SkillAttack.
                bulletAttackData.SkillAttack(SkillConfig.Damage1, false, false);
            }
        }
        void SkillEnd(SoldierAnimState state)
        {
            StopSkill();
            _body.gameObject.GetComponent<Soldier.EnemyComponent>().RemoveRidicule();
        }

        public override void OnDeath()
        {
            // Removing the listener here stops a dead body from reacting to later hit messages.
            _world.Messenger.Remove(BattleWorldMsgID.Hero_JianZhenHit, SkillCast);
        }
    }
}
