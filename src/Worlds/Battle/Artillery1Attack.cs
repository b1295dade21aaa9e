/*
 * Drives a tower artillery soldier's ranged shot. CheckEnemy picks a target and a predicted impact
 * point, using the soldier's attack speed as lead time. The throw animation then plays, and its
 * attack frame launches a parabolic shell, with a talent-based chance of a second shell 0.1 s
 * later. GetEndPos is overridden so that a shell with no live target falls on LastAttackPos, with
 * flight time and gravity scaled by distance. In night raids a reversing soldier is preferred as
 * target; otherwise the first soldier in end-point order is taken.
 */
using System.Collections;
using EVLARO.Core;
using UnityEngine;
using Worlds.GameMap;
using Random = UnityEngine.Random;

namespace Worlds.Battle
{
    public class Artillery1Attack : SkillComp
    {
        /// <summary>
        /// Lead time used for prediction, overwritten with FarAttackSpeed on every CheckEnemy call.
        /// </summary>
        private float laterTime = 1.5f;
        
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarCommonAttack;
            // Level 4 towers give this soldier a different render order. TowerBase must be set
            // before this check runs.
            if (_body.TowerBase.TowerLevel == 4)
            {
                _body.GetComponent<TowerChildRenderOrderComp>().Order = TowerChildRenderOrder.Spine1;
            }
        }

         public  override void LogicRun()
        {
            if (!CheckEnemy())
            {
                return;
            }
            // The frame handler is attached before Play so the attack frame reaches onFrameEvent.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            _body.SpineController.Play(SoldierAnimState.AttackThrow, ID, Level, OnAnimPlayEnd, false, _body.FarAttackSpeed);
        }

        void onFrameEvent( SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj==SpineAnimFrameEventName.Attack)
            {
                // Attack data is built on the frame itself, so the shell uses the target as it
                // stands at release.
                SetAttackData(BallisticType.Parabola);
                _attackData.CreateBullet(null, false, null, ReFindEnemy: true);
                // Random.Range(0f,1f) falls below the talent value with that probability. A value
                // of 0.2 gives a second shell on about one attack in five.
                if (Random.Range(0f, 1f) < _world.BattleTalentConfig.ArtilleryDouble)
                {
                    StartCoroutine(doubleShoot());
                }
            }
        }

        /// <summary>
        /// The second shell reuses the same _attackData after 0.1 s.
        /// </summary>
        IEnumerator doubleShoot()
        {
            yield return new WaitForSeconds(0.1f); 
            _attackData.CreateBullet(null, false, null, ReFindEnemy: true);
        }
        void OnAnimPlayEnd()
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
        
        /// <summary>
        /// With a live target, returns the base prediction minus the target's attacked-point local
        /// offset. Otherwise it aims at LastAttackPos.
        /// </summary>
        public override Vector3 GetEndPos(SoldierBase tar,ref float  moveTime, out float gravity)
        {
            gravity = 0;
            if (tar != null && !tar.IsDeath)
            {
                return base.GetEndPos(tar, ref moveTime, out gravity) - tar.GetAttackedLocalPos();
            }
            
            float len = (_body.GetArrowStartPos() - LastAttackPos).magnitude;
            // f is the fraction of full range. With FarAttackRange 300 and 150 units to go, f is
            // 0.5 and flight time lies halfway between BullentTime.x and .y. Mathf.Lerp clamps f,
            // so beyond full range the .y values apply.
            float f = len / _body.FarAttackRange;
            moveTime = Mathf.Lerp(SkillConfig.BullentTime.x, SkillConfig.BullentTime.y, f);
            // Negating both ends and the result gives the same value as lerping from Gravity.x to
            // Gravity.y directly.
            gravity = -Mathf.Lerp(-SkillConfig.Gravity.x, -SkillConfig.Gravity.y, f);
            // PredictPos is kept equal to the returned point.
            _attackData.PredictPos = LastAttackPos;
            return _attackData.PredictPos;
        }
        
        public bool CheckEnemy()
        {
            // Lead time follows the soldier's current attack speed.
            laterTime = _body.FarAttackSpeed;
            float time = 0;
            float gravity;
            
                //向前搜索敌人
                Target = this.FindEnemy(laterTime);
            Vector3 endPos =  GetEndPos(Target, ref time, out gravity,laterTime);
            // A zero end position means no shot, so the skill stops.
            if (endPos == Vector3.zero)
            {
                StopSkill();
                return false;
            }

            this.LastAttackPos = endPos;
            _attackData.Target = this.Target;
            return true;
        }
        
        /// <summary>
        /// Sets LastAttackPos as well as returning the target. Offensive soldiers use the default
        /// range query; others pass false to it.
        /// </summary>
        public override SoldierBase FindEnemy(float waitTime)
        {
            SoldierBase target = null;
            System.Collections.Generic.List<DistanceSoldier> forwardSoldiers = new System.Collections.Generic.List<DistanceSoldier>();
            if (this._body.Faction == Faction.Offensive)
            {
                forwardSoldiers = this.RangeSoldiers(SoldierSortType.EndPoint);
            }
            else
            {
                //如果是夜袭模式，不朝向的则都索敌
                forwardSoldiers = this.RangeSoldiers(SoldierSortType.EndPoint, false);
            }

            if (forwardSoldiers.Count > 0)
            {
                System.Collections.Generic.List<DistanceSoldier> tempSoldiers = new System.Collections.Generic.List<DistanceSoldier>();
                
                forwardSoldiers.ForEach(s =>
                {
                    tempSoldiers.Add(s);
                });

                float time = 0;
                float gravity;

                DistanceSoldier  enemy = null;
                Vector3 endPos = Vector3.zero;
                // In night raids, the first reversing soldier wins.
                if (_world.SceneConfig.SceneMode == SceneMode.NightRaid)
                {
                    for (int i = 0; i < tempSoldiers.Count; i++)
                    {
                        var soldiel = tempSoldiers[i];
                        endPos = GetEndPos(soldiel.soldier, ref time, out gravity,laterTime);
                        //夜袭模式下，优先锁定向左移动的敌人
                        if (soldiel.soldier.moveComponent.IsReverse)
                        {
                            enemy = soldiel;
                            target = enemy.soldier;
                            LastAttackPos = endPos;
                            break;
                        }
                    }
                }
                
                // Otherwise the first soldier in order is taken.
                if (enemy == null)
                {
                    foreach (var soldier in tempSoldiers)
                    {
                        endPos = GetEndPos(soldier.soldier, ref time, out gravity,laterTime);
                        enemy = soldier;
                        target = enemy.soldier;
                        LastAttackPos = endPos;
                        break;
                    }
                }

                if (enemy == null)
                {
                    return null;
                }
            }

            return target;
        }
        
        /// <summary>
        /// Same choice without lead time, leaving LastAttackPos alone. Predictions here go through
        /// the overridden three-argument GetEndPos, so for a dead soldier they also write
        /// _attackData.PredictPos.
        /// </summary>
        public override SoldierBase FindEnemy()
        {
            SoldierBase target = null;
            System.Collections.Generic.List<DistanceSoldier> forwardSoldiers = new System.Collections.Generic.List<DistanceSoldier>();
            if (this._body.Faction == Faction.Offensive)
            {
                forwardSoldiers = this.RangeSoldiers(SoldierSortType.EndPoint);
            }
            else
            {
                //如果是夜袭模式，不朝向的则都索敌
                forwardSoldiers = this.RangeSoldiers(SoldierSortType.EndPoint, false);
            }

            if (forwardSoldiers.Count > 0)
            {
                System.Collections.Generic.List<DistanceSoldier> tempSoldiers = new System.Collections.Generic.List<DistanceSoldier>();
                
                forwardSoldiers.ForEach(s =>
                {
                    tempSoldiers.Add(s);
                });

                float time = 0;
                float gravity;

                DistanceSoldier  enemy = null;
                if (_world.SceneConfig.SceneMode == SceneMode.NightRaid)
                {
                    for (int i = 0; i < tempSoldiers.Count; i++)
                    {
                        var soldiel = tempSoldiers[i];
                         GetEndPos(soldiel.soldier, ref time, out gravity);
                        //夜袭模式下，优先锁定向左移动的敌人
                        if (soldiel.soldier.moveComponent.IsReverse)
                        {
                            enemy = soldiel;
                            target = enemy.soldier;
                            break;
                        }
                    }
                }
                
                if (enemy == null)
                {
                    foreach (var soldier in tempSoldiers)
                    {
                         GetEndPos(soldier.soldier, ref time, out gravity);
                        enemy = soldier;
                        target = enemy.soldier;
                        break;
                    }
                }

                if (enemy == null)
                {
                    return null;
                }
            }

            return target;
        }
    }
}
