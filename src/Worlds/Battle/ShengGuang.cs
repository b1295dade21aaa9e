/*
 * Support skill aimed at the caster's own faction. CanRun randomly picks a soldier in range whose
 * HP ratio is at or below SkillConfig.Life and caches it. Cast then fires a target-point bullet at
 * the current Target's spine root and clears the cache.
 */
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    public class ShengGuang : DirectedSkillComp
    {
        /// <summary>
        /// Cached pick: FindEnemy returns it for as long as it is set, and Cast clears it so the
        /// next CanRun chooses again.
        /// </summary>
        [SerializeField] SoldierBase targetSoldier = null;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.Factions = new System.Collections.Generic.List<Faction>() { _body.Faction };
            Data.TriggerOnMove = true;
        }

        public override bool CanRun()
        {
            targetSoldier = FindEnemy();
            return targetSoldier != null;
        }

        public override SoldierBase FindEnemy()
        {
            if (targetSoldier != null)
            {
                return targetSoldier;
            }
            var result = this.RangeSoldiers(SoldierSortType.SelfDistance, false);
            // With Life 0.5, a soldier at 40 of 100 HP qualifies and one at 60 does not; the
            // distance order from RangeSoldiers does not matter because the pick is random.
            result = result.FindAll((s) => { return s.soldier.HP / s.soldier.MaxHP <= this.SkillConfig.Life; });
            if (result.Count == 0)
            {
                return null;
            }
            int r = UnityEngine.Random.Range(0, result.Count);
            return result[r].soldier;
        }

        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
            AudioManagerSource.I.PlayAsync("SFX_Skill1031_01");
        }

        private void Cast(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
            if(Target != null)
            {
                this.SetAttackData(BallisticType.TargetPoint);
                _attackData.CreateBullet(Target.SpineRoot.transform);
                Debug.Log($"[ShengGuang]{Target.SoldierIndex}");
            }
            // Cleared even when Target was null, so every cast forces a fresh search.
            targetSoldier = null;
        }

        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish);
        }
    }
}
