/*
 * Runs a summon-type skill that plays its Ready, Charge, Cast and Finish animations in a chain,
 * where each step starts from the previous step's completion callback. At Cast it adds every
 * configured buff to its own body. It then starts a coroutine that shows two tower spine effects
 * for KeepTime seconds of world time. When that time is up, the coroutine sets the skill manager's
 * isCanUseWithUrgentHaste flag, which CanRun reads through CanStartWithUrgentHaste. Both skeleton
 * fields are looked up in OnLevelChange and must be set before the first Cast.
 */
using System.Collections;
using EVLARO.Core;
using Spine.Unity;
using UnityEngine;

namespace Worlds.Battle
{
    public class WithUrgentHaste : DirectedSkillComp
    {
        /// <summary>
        /// Filled in OnLevelChange by matching the parent object name of each tower spine. WaitPlay
        /// uses this field and skeleFire without null checks.
        /// </summary>
        private SkeletonGraphic skeleBeiban;
        private SkeletonGraphic skeleFire;



        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            // The search runs only at level 1 or below, so later level-ups keep the skeletons
            // found the first time.
            if (Level > 1)
            {
                return;
            }

            // If more than one spine matches a name, the last match in the list is kept.
            foreach (SkeletonGraphic skeleton in _body.TowerBase.Spines)
            {
                if (skeleton.transform.parent.name == "User_TD_M_4_01_2" || skeleton.transform.parent.name == "User_TD_M_4_01_2_Night") //士气助长光效
                {
                    skeleBeiban = skeleton;
                }

                if (skeleton.transform.parent.name == "User_TD_M_4_01_3" || skeleton.transform.parent.name == "User_TD_M_4_01_3_Night") //士气助长火焰
                {
                    skeleFire = skeleton;
                }
            }
        }

        public override bool CanRun()
        {
            return _body.skillManager.CanStartWithUrgentHaste();
        }

        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        private void Cast(SoldierAnimState state)
        {
            SetAttackData(BallisticType.TargetPoint);
            //给单位加buff
            foreach (int b in this.SkillConfig.BuffId)
            {
                _body.buffManager.AddFromSoldier(_body, ID, b);
            }

            // The end time is measured on the battle's world clock, so the wait in WaitPlay
            // follows WorldTime.
            float endTime = _world.WorldTime + this.SkillConfig.KeepTime;
            CoroutineHelper.Start(WaitPlay(endTime));

            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
        }

        IEnumerator WaitPlay(float endTime)
        {
            skeleBeiban.gameObject.SetActive(true);
            skeleFire.gameObject.SetActive(true);
            skeleFire.AnimationState.SetAnimation(0, "Token1", false);
            // Token2 is queued after Token1 with no delay and set to loop, so the fire keeps
            // looping until Token3 replaces it.
            skeleFire.AnimationState.AddAnimation(0, "Token2", true, 0.0f);
            while (_world.WorldTime < endTime)
            {
                yield return null;
            }

            // The flag is raised only after KeepTime has elapsed.
            _body.skillManager.isCanUseWithUrgentHaste = true;

            skeleBeiban.gameObject.SetActive(false);

            var trackEntry = skeleFire.AnimationState.SetAnimation(0, "Token3", false);
            // The fire object is hidden only when its closing animation completes, while the other
            // effect is hidden at once.
            trackEntry.Complete += (track) =>
            {
                skeleFire.gameObject.SetActive(false);
            };
        }

        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null);
        }
    }
}
