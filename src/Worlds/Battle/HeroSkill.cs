/*
 * Acts as the player-cast button for the hero skill and forwards casts to the hero. On setup it
 * becomes a summon-type skill that can trigger with no enemy, and LastRunAt is set to -10000. Each
 * SoldierBuilder_Start message moves LastRunAt back by the builder's Downcount times a global
 * cooldown weight. A cast stops the first hero's current skill and hands the point to that hero's
 * matching skill. It then runs the base cast.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class HeroSkill : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
            LastRunAt = -10000;
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start, 10);
        }
        private void OnDestroy()
        {
            // The handler is removed on destroy so the messenger no longer calls into this
            // component.
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
        }
        private void onSoldierBuilder_Start(object obj)
        {
            // For example, a Downcount of 5 and a weight of 2 move LastRunAt 10 earlier.
            LastRunAt = LastRunAt - _world.Part<SoldierBuilderManager>().Downcount * BattleWorld.GlobalConfig[BattleGlobalConfigKeys.PlayerSkill_Meteorite_CD_Weight].Single;
        }
        public override void PlayerSkillCast(Vector3 point)
        {
           SkillNames skill = _world.Part<PlayerSkillPart>().HeroSkill();
            var hero = _world.Part<Hero>().Heros[0];
            // When the first hero slot is null, the cast is dropped and the base cast is also
            // skipped.
            if (hero == null)
            {
                Debug.Log("英雄已死亡 操作无效");
                return;
            }
            else {
                hero.skillManager.StopCurrentSkill(true);

                hero.skillManager.Skills.Find(s => s.ID == skill).PlayerSkillCast(point);
            }
            base.PlayerSkillCast(point);
        }
    }
}
