/*
 * Chooses the movement type and animation for each terrain instead of acting as a castable skill.
 * It can never run or be active. ResetConfig registers it as the move component's MovingAnimSwitch
 * and sets an initial render layer. GetMovingAnim is then called with each terrain type: it
 * switches the render type, and it adds or removes the skill's buffs on changes between walking
 * and swimming.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    // 游牧民
    public class TerrainMovingAnim : DirectedSkillComp, Soldier.MoveComponent.IMovingAnimSwitch
    {
        MovingType _lastMovingType;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world,skill_ID);
            _body.moveComponent.MovingAnimSwitch = this;
            _body.battleRenderHeight.RenderType = RenderType.桥下兵;

            // The render order is refreshed after RenderType changes so the new layer takes
            // effect.
            _world.Terrain.TerrainRender.ResetRenderOrder(_body.battleRenderHeight);
        }

        public override bool CanRun()
        {
            return false;
        }

        public override bool IsActive()
        {
            return false;
        }
        /// <summary>
        /// 处理水路动画
        /// </summary>
        /// <param name="tt"></param>
        /// <param name="animState"></param>
        /// <returns></returns>
        public MovingType GetMovingAnim(TerrainType tt, ref SoldierAnimState animState)
        {
            MovingType movingType = MovingType.Walk;
            switch (tt)
            {
                case TerrainType.悬崖:
                    movingType = MovingType.Climb_DOWN;
                    animState = SoldierAnimState.Climb;
                    // Only the cliff case and the default case change RenderType. Tunnel and water
                    // terrain keep whatever layer was set before.
                    _body.battleRenderHeight.RenderType = RenderType.桥下兵;
                    break;
                case TerrainType.隧道:
                    movingType = MovingType.Corridor;
                    animState = SoldierAnimState.Walk;
                    break;
                case TerrainType.水中道路:
                    movingType = MovingType.Swim;
                    animState = SoldierAnimState.Swim;
                    break;
                default:
                    movingType = MovingType.Walk;
                    animState = SoldierAnimState.Walk;
                    _body.battleRenderHeight.RenderType = RenderType.陆地单位;
                    break;
            }

            // Only direct Walk to Swim and Swim to Walk changes are handled. For one call, the old
            // animation is kept while the buffs are added or removed. Example: after Swim, a
            // default terrain returns Walk with animState Swim and removes the buffs, and the next
            // call on the same terrain returns the Walk animation. A change such as Corridor to
            // Swim leaves the buffs as they are.
            if (_lastMovingType != movingType)
            {
                if (_lastMovingType == MovingType.Swim && movingType == MovingType.Walk)
                {
                    animState = SoldierAnimState.Swim;
                    swim2Walk();
                }
                else if (_lastMovingType == MovingType.Walk && movingType == MovingType.Swim)
                {
                    animState = SoldierAnimState.Walk;
                    walk2Swim();
                }
            }
            _lastMovingType = movingType;
            return movingType;
        }

        void walk2Swim()
        {
            foreach (var buf in SkillConfig.BuffId)
            {
                _body.buffManager.AddFromTalent(buf);
            }
        }

        void swim2Walk()
        {
            foreach (var buf in SkillConfig.BuffId)
            {
                _body.buffManager.Remove(buf);
            }
        }
    }
}
