/*
 * Runs a far skill that chains its Ready, Charge and Cast animations through Next coroutines. At
 * Cast it plays a one-shot tower animation and takes over the body's spine frame event. On the
 * SkillAttack frame it starts a coroutine that runs for KeepTime seconds of world time. Roughly
 * once a second, that coroutine finds soldiers in an ellipse around the tower, damages each with
 * Damage1 and adds the first configured buff. The lifecycle finishes when the Cast animation ends,
 * while the area coroutine keeps running on its own.
 */
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class WuLu : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill; // 攻击类型
        }

        public override void LogicRun()
        {
            base.LogicRun();
            SetAttackData();
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            _ = _body.TowerBase.TowerBehaviour;
        }

        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        private void Cast(SoldierAnimState state)
        {

            _body.TowerBase.MainSpine.AnimationState.SetAnimation(0, "2095", false);
            _body.TowerBase.MainSpine.AnimationState.AddAnimation(0, "Normal", true, 0.0f);

            // Assigning the handler replaces any handler already on OnFrameEvent, so only this
            // skill receives the body's frame events from here on.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd));
        }

        private void onFrameEvent(SpineAnimFrameEventName eventName, SkillNames skillId)
        {
            if (eventName == SpineAnimFrameEventName.SkillAttack)
            {
              CoroutineHelper.Start(PlayAnim());
            }
        }

        private IEnumerator PlayAnim()
        {
            // Range, factions and moving types are captured once, when the effect starts.
            float range = this.SkillConfig.Range;
            Faction[] alertFactions = this.Data.Factions.ToArray();
            MovingType[] alertMovingState = this.SkillConfig.MovingTypes.ToArray();

            var startTime = _world.WorldTime;
            //每秒给周围单位加buff
            float costTime = 1f;

            // Elapsed time is counted from the frame event. For example, a KeepTime of 5 gives
            // about five pulses one second apart.
            while (_world.WorldTime - startTime < this.SkillConfig.KeepTime)
            {
                // While the game is paused, no pulse fires and the loop only yields a frame, so
                // the next pulse waits until play resumes.
                if (!_world.GamePause)
                {
                    List<SoldierBase> soldiers = AttackCompute.OverlapEllipseSoldier(range, _body.TowerBase.transform.position, alertFactions, alertMovingState);
                    foreach (var soldier in soldiers)
                    {
                        // The same attack data object serves every target; only its Target changes
                        // before each hit.
                        _attackData.Target = soldier;
                        _attackData.SkillAttack(this.SkillConfig.Damage1);
                        // BuffId must have at least one entry.
                        soldier.buffManager.AddFromSoldier(_body, ID, this.SkillConfig.BuffId[0]);
                    }

                    yield return new WaitForSeconds(costTime);
                }
                yield return null;
            }
        }

        private void onAnimPlayEnd(SoldierAnimState obj)
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}
