/*
 * Throws a fire-oil bullet from the tower at a predicted enemy position. LogicRun first calls
 * CheckEnemy, which uses FindEnemy and the base GetEndPos with the laterTime argument to choose a
 * target and landing point. It then plays the tower's throw animation and the owner's cast
 * animation. The SkillAttack frame event fills the shared _attackData and creates a parabolic
 * bullet, which starts at the tower's Arrows bone and ends at the point from GetEndPos. The end of
 * the cast animation finishes the lifecycle. LastAttackPos carries the chosen point between
 * CheckEnemy, FindEnemy and GetEndPos.
 */
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class HuoYou : DirectedSkillComp
    {
        /// <summary>
        /// This value is passed as the extra time argument to FindEnemy and to the base GetEndPos.
        /// </summary>
        float laterTime = 2;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
        }

        public override void LogicRun()
        {
            // When no target or point is found, CheckEnemy has already stopped the skill.
            if (!CheckEnemy()) return;
            // The clip name uses the fixed number 216 rather than ID.
            EVLARO.Core.MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync("SFX_Skill" + 216 + "_01");
            // The tower plays the throw once and then returns to a looping Normal animation.
            _body.TowerBase.MainSpine.AnimationState.SetAnimation(0, "AttackThrow1_S", false);
            _body.TowerBase.MainSpine.AnimationState.AddAnimation(0, "Normal", true, 0);
            // The handler is set before the cast animation starts so that its SkillAttack frame
            // event reaches onFrameEvent.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd);
        }

        void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        /// <summary>
        /// Repeats LogicRun's animation steps without the CheckEnemy target check.
        /// </summary>
        void Cast(SoldierAnimState state)
        {
        
            _body.TowerBase.MainSpine.AnimationState.SetAnimation(0, "AttackThrow1_S", false);
            _body.TowerBase.MainSpine.AnimationState.AddAnimation(0, "Normal", true, 0);
            _body.SpineController.OnFrameEvent = onFrameEvent;
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd);
        }

        void onFrameEvent(SpineAnimFrameEventName obj,SkillNames id)
        {
            // Only the SkillAttack frame event creates a bullet; other events are ignored.
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                _attackData.SkillConfig = SkillConfig;
                _attackData.SkillComp = this;

                _attackData.Origin = _body;
                _attackData.BallisticType = BallisticType.Parabola;
                SetAttackData(BallisticType.Parabola);
                _attackData.CreateBullet(null,false,null,true);
            }
        }

        public override Vector3 GetEndPos(SoldierBase tar, ref float moveTime, out float gravity)
        {
            gravity = 0;

            // For a living target, the result is the base end point minus the target's
            // GetAttackedLocalPos, and the gravity comes from the base call instead of the 0 set
            // above.
            if (tar != null && !tar.IsDeath)
            {
                return base.GetEndPos(tar, ref moveTime, out gravity) - tar.GetAttackedLocalPos();
            }
            else
            {

                // The flight time scales with how far the last point is, as a fraction of the
                // attack range. For example, 300 units with a range of 600 gives 0.5, which is the
                // midpoint of BullentTime. Lerp clamps the fraction to [0, 1].
                var dis = (_body.GetArrowStartPos() - LastAttackPos).magnitude / _body.FarAttackRange;
                moveTime = Mathf.Lerp(SkillConfig.BullentTime.x, SkillConfig.BullentTime.y, dis);
                // Negating the inputs and then the result gives the same value as a plain
                // interpolation between Gravity.x and Gravity.y.
                gravity = -Mathf.Lerp(-SkillConfig.Gravity.x, -SkillConfig.Gravity.y, dis);
                _attackData.PredictPos = LastAttackPos;

                return _attackData.PredictPos;
            }
        }
        public override Vector3 StartPos(BulletAttackData atkData)
        {
            //火油箭从英雄身后的塔台上射出
            Spine.Unity.SkeletonGraphic _spine = _body.TowerBase.MainSpine;
            // The world start point is the Arrows bone position added to the tower Spine
            // transform's position.
            return SpineHelper.GetBonePoint(_spine.Skeleton, "Arrows") + _spine.transform.position;
        }

        void onAnimPlayEnd(SoldierAnimState obj)
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
        public bool CheckEnemy()
        {
            float moveTime = 0;
            float gravity;
            Target = FindEnemy(laterTime);
            var endPos = base.GetEndPos(Target, ref moveTime, out gravity, laterTime);
            // Vector3.zero means that no landing point was found, so a real point exactly at the
            // origin would also stop the skill.
            if (endPos == Vector3.zero)
            {
                StopSkill(false);
                return false;
            }
            LastAttackPos = endPos;
            _attackData.Target = Target;
            return true;
        }

        /// <summary>
        /// Picks from RangeSoldiers sorted by EndPoint, with the flag set only for an Offensive
        /// owner. In NightRaid mode, the first candidate whose movement is reversed is preferred;
        /// otherwise the first candidate is used. The chosen soldier's end point is stored in
        /// LastAttackPos. An empty candidate list returns null.
        /// </summary>
        public override SoldierBase FindEnemy(float waitTime)
        {
            SoldierBase result = null;
            var _binary = new List<DistanceSoldier>();

            List<DistanceSoldier> tempEnemys;
            if (_body.Faction == Faction.Offensive)
            {
                _binary = RangeSoldiers(SoldierSortType.EndPoint, true);
            }
            else
            {
                _binary = RangeSoldiers(SoldierSortType.EndPoint, false);
            }
            if (_binary.Count > 0)
            {

                // The candidates are copied into a separate list before they are scanned.
                tempEnemys = new List<DistanceSoldier>();
                _binary.ForEach(s =>
                {
                    tempEnemys.Add(s);
                });

                float waitTimeTemp = 0;
                float gravity;
                DistanceSoldier targetSoldier = null;

                if (_world.SceneConfig.SceneMode == Worlds.GameMap.SceneMode.NightRaid)
                {
                    for (int _i = 0; _i < tempEnemys.Count; _i++)
                    {
                        // GetEndPos runs for every scanned candidate, not just the chosen one, and
                        // it can write _attackData.PredictPos along the way.
                        var _endPos = GetEndPos(tempEnemys[_i].soldier, ref waitTimeTemp, out gravity, laterTime);

                        if (tempEnemys[_i].soldier.moveComponent.IsReverse)
                        {
                            targetSoldier = tempEnemys[_i];
                            result = targetSoldier.soldier;
                            LastAttackPos = _endPos;
                            break;
                        }
                    }
                }
                if (targetSoldier == null)
                {
                    // This loop stops after its first element, so the fallback is always the first
                    // sorted candidate.
                    foreach (var soldier in tempEnemys)
                    {
                        var _endPos = GetEndPos(soldier.soldier, ref waitTimeTemp, out gravity, laterTime);

                        targetSoldier = soldier;
                        result = targetSoldier.soldier;
                        LastAttackPos = _endPos;
                        break;
                    }                
                }
                if (targetSoldier == null)
                {
                    return null;
                }

            }
            return result;
        }
        /// <summary>
        /// Uses the same selection as the overload above, but without the laterTime argument. It
        /// does not write LastAttackPos, and the GetEndPos results are discarded.
        /// </summary>
        public override SoldierBase FindEnemy()
        {
            SoldierBase result = null;
            var _binary = new List<DistanceSoldier>();

            List<DistanceSoldier> tempEnemys;
            if (_body.Faction == Faction.Offensive)
            {
                _binary = RangeSoldiers(SoldierSortType.EndPoint, true);
            }
            else
            {
                _binary = RangeSoldiers(SoldierSortType.EndPoint, false);
            }
            if (_binary.Count > 0)
            {

                tempEnemys = new List<DistanceSoldier>();
                _binary.ForEach(s =>
                {
                    tempEnemys.Add(s);
                });

                float waitTimeTemp = 0;
                float gravity;
                DistanceSoldier targetSoldier = null;

                if (_world.SceneConfig.SceneMode == Worlds.GameMap.SceneMode.NightRaid)
                {
                    for (int _i = 0; _i < tempEnemys.Count; _i++)
                    {
                        GetEndPos(tempEnemys[_i].soldier, ref waitTimeTemp, out gravity);

                        if (tempEnemys[_i].soldier.moveComponent.IsReverse)
                        {
                            targetSoldier = tempEnemys[_i];
                            result = targetSoldier.soldier;
                            break;
                        }
                    }
                }
                if (targetSoldier == null)
                {
                    foreach (var soldier in tempEnemys)
                    {
                        GetEndPos(soldier.soldier, ref waitTimeTemp, out gravity);

                        targetSoldier = soldier;
                        result = targetSoldier.soldier;
                        break;
                    }    
                }
                if (targetSoldier == null)
                {
                    return null;
                }

            }
            return result;

        }

    }
}
