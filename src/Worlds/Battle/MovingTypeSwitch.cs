/*
 * Chooses the moving type and animation for each terrain, and plays a transition animation when
 * the soldier changes between walking and swimming or between walking and climbing. It registers
 * itself as the move component's MovingAnimSwitch. GetMovingAnim records the transition in
 * _switchState and sets _canRun, which CanRun reports so the skill starts; LogicRun then plays the
 * transition once and stops the skill. Entering and leaving water also adds and removes the
 * config's buffs.
 */
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle.Soldier;

namespace Worlds.Battle
{
    //切换移动类型
    public class MovingTypeSwitch : DirectedSkillComp, MoveComponent.IMovingAnimSwitch
    {
        private MovingType _lastMovingType;
        private SoldierAnimState _switchState;
        private bool _canRun;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = true;
            Data.AttackType = SkillAttackType.Summon;
            Data.Order = 10;
            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnMove = true;
            // Registering here in ResetConfig makes this skill the move component's
            // MovingAnimSwitch.
            _body.moveComponent.MovingAnimSwitch = this;
        }

        public override bool CanRun()
        {
            return _canRun;
        }

        public override void LogicRun()
        {
            // Cleared first, so each transition plays only once.
            _canRun = false;
            PlayAnima(_switchState, switchEnd);
        }

        void switchEnd(SoldierAnimState state)
        {
            StopSkill(false);
        }


        public MovingType GetMovingAnim(TerrainType tt, ref SoldierAnimState animState)
        {
            // Maps terrain to a moving type and animation; any terrain other than 悬崖, 隧道 and 水中道路
            // gives Walk.
            var movingType = MovingType.Walk;
            switch (tt)
            {
                case TerrainType.悬崖:
                    movingType = MovingType.Climb_DOWN;
                    animState = SoldierAnimState.Climb;
                    break;
                case TerrainType.隧道:
                    movingType = MovingType.Corridor;
                    animState = SoldierAnimState.Walk;
                    break;
                default:
                    if (tt == TerrainType.水中道路)
                    {
                        movingType = MovingType.Swim;
                        animState = SoldierAnimState.Swim;
                    }
                    else
                    {
                        movingType = MovingType.Walk;
                        animState = SoldierAnimState.Walk;
                    }

                    break;
            }

            // Only the four listed changes play a transition; other changes, such as into or out
            // of Corridor, switch directly.
            if (_lastMovingType != movingType)
            {
                if (_lastMovingType == MovingType.Swim && movingType == MovingType.Walk)
                {
                    // animState keeps the old animation, so the move continues with it until the
                    // transition animation plays.
                    animState = SoldierAnimState.Swim;
                    _switchState = SoldierAnimState.Swim2Walk;
                    _canRun = true;
                    // Leaving water removes the config's buffs; entering water, below, adds them
                    // through AddFromTalent.
                    swim2Walk();
                }
                else if (_lastMovingType == MovingType.Walk && movingType == MovingType.Swim)
                {
                    // Example: Walk followed by 水中道路 returns Swim with the Walk animation, sets
                    // Walk2Swim and adds the buffs.
                    animState = SoldierAnimState.Walk;
                    _switchState = SoldierAnimState.Walk2Swim;
                    _canRun = true;
                    walk2Swim();
                }
                else if (_lastMovingType == MovingType.Walk && movingType == MovingType.Climb_DOWN)
                {
                    animState = SoldierAnimState.Walk;
                    _switchState = SoldierAnimState.Walk2Climb;
                    _canRun = true;
                }
                else if (_lastMovingType == MovingType.Climb_DOWN && movingType == MovingType.Walk)
                {
                    animState = SoldierAnimState.Climb;
                    _switchState = SoldierAnimState.Climb2Walk;
                    _canRun = true;
                }
            }

            // Updated on every call, so the next call compares against this terrain's type.
            _lastMovingType = movingType;
            return movingType;
        }

        private void walk2Swim()
        {
            foreach (var buffId in SkillConfig.BuffId)
            {
                _body.buffManager.AddFromTalent(buffId);
            }
        }

        private void swim2Walk()
        {
            foreach (var buffId in SkillConfig.BuffId)
            {
                _body.buffManager.Remove(buffId);
            }
        }
    }
}
