/*
 * Drives an archer's normal ranged attack. LogicRun picks a target and a predicted impact point,
 * then plays the throw animation. The animation's attack frame fires one arrow, or two when the
 * double-arrow roll succeeds. Target choice prefers reversing soldiers in night raid scenes and
 * otherwise takes the first soldier in end-point order. The skill stays inactive while the soldier
 * is in melee, and a failed target check stops the skill before any animation plays. Lifecycle
 * events Ready, Cast and Finish are raised at play start, at the attack frame and at the
 * animation's end.
 */
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class ArcherAttack : SkillComp
    {
        [Header("是否启用双箭")]
        public bool                          doubleAttack;

        /// <summary>
        /// Pseudo-random distribution roll used for the double-arrow chance.
        /// </summary>
        PRDRandom PRDRandom = new PRDRandom();
        /// <summary>
        /// Double-arrow chance taken from the battle talent config. It is halved for non-offensive
        /// archers in night raids, so 0.3 becomes 0.15.
        /// </summary>
        private float _baseProbability;
        
        /// <summary>
        /// Lead time in seconds used when predicting where the target will be.
        /// </summary>
        private float laterTime = 0.4f;
        
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            _baseProbability = _world.BattleTalentConfig.Skill_ArcherTwoArrow;
            if (_body.Faction != Faction.Offensive && _world.SceneConfig.SceneMode == SceneMode.NightRaid)
            {
                _baseProbability *= 0.5f;
            }
            Data.AttackType = SkillAttackType.FarCommonAttack;
            if (_body.Faction == Faction.Offensive)
            {
                // Offensive archers may also attack while moving.
                Data.TriggerOnMove = true;
            }
        }

        void OnSoldier_AttackEventFrame()
        {
            // One arrow is always fired. A second is added only when doubleAttack is on and the
            // PRD roll passes.
            int attackNum = 1;
            if (doubleAttack)
            {
                if (PRDRandom.MathRandom(_baseProbability, ""))
                {
                    attackNum++;
                }
            }
            StartCoroutine(CreateBullet(attackNum));
            // The sound id here is fixed rather than taken from ID.
            MonoSingleton<AudioManagerSource>.I.PlayAsync(string.Format("SFX_Skill{0}_01",202));
        }

        IEnumerator CreateBullet(int atkNum)
        {
            // Arrows leave 0.1 s apart. If attack data cannot be built for the target, the
            // remaining arrows are skipped.
            for (int i = 0; i < atkNum; i++)
            {
                var attackData = CreateBulletAttackData(BallisticType.Parabola, Target);
                if (attackData == null)
                {
                    yield break;
                }
                attackData.CreateBullet(null, false, null, ReFindEnemy: true);
                yield return new WaitForSeconds(0.1f);
            }
        }
        
        /// <summary>
        /// Blocks the ranged attack while the soldier is engaged in melee.
        /// </summary>
        private bool active
        {
            get
            {
                if (_body.enemyComponent.IsInNearAttack)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Both the base conditions and the melee check must pass.
        /// </summary>
        public override bool IsActive()
        {
            if (!base.IsActive())
            {
                return false;
            }

            return active;
        }
        
        public override void LogicRun()
        {
            // CheckEnemy has already stopped the skill on failure, so nothing else runs.
            if (!CheckEnemy())
            {
                return;
            }

            RoteUpdate();
            // The frame handler is attached before Play so this animation's attack frame is routed
            // to onFrameEvent.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            // Plays once, not looping, at the far attack speed. OnAnimPlayEnd raises Finish when
            // the animation ends.
            _body.SpineController.Play(SoldierAnimState.AttackThrow, ID, Level, OnAnimPlayEnd, false, _body.FarAttackSpeed);
            SetAttackData(BallisticType.Parabola);
            TriggerSoldierLifeCycle(SoldierLifeCycle.Ready);
        }
        
        void onFrameEvent(SpineAnimFrameEventName  obj, SkillNames id)
        {
            // Only the Attack frame event fires arrows; any other event is ignored.
            if (obj==SpineAnimFrameEventName.Attack)
            {
                OnSoldier_AttackEventFrame();
                TriggerSoldierLifeCycle(SoldierLifeCycle.Cast);
            }
        }

        void OnAnimPlayEnd()
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
        
        /// <summary>
        /// Returns false and stops the skill when no usable impact point exists. Otherwise it
        /// records LastAttackPos and copies the target into the attack data used by the arrows.
        /// </summary>
        public bool CheckEnemy()
        {
            float time = 0;
            float gravity;
            
                //向前搜索敌人
                Target = this.FindEnemy(laterTime);
            // Predicts the impact point laterTime seconds ahead. Vector3.zero is treated as no
            // shot.
            Vector3 endPos =  GetEndPos(Target, ref time, out gravity,laterTime);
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
        /// Besides returning the target, this sets LastAttackPos from the prediction. Offensive
        /// archers use the default range query; others pass false to it.
        /// </summary>
        public override SoldierBase FindEnemy(float waitTime)
        {
            SoldierBase target = null;
            List<DistanceSoldier> forwardSoldiers = new List<DistanceSoldier>();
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
                // Iterates a copy of the list rather than the list the range query returned.
                List<DistanceSoldier> tempSoldiers = new List<DistanceSoldier>();
                
                forwardSoldiers.ForEach(s =>
                {
                    tempSoldiers.Add(s);
                });

                float time = 0;
                float gravity;

                DistanceSoldier  enemy = null;
                Vector3 endPos = Vector3.zero;
                // In night raids, the first soldier whose move component is reversed wins. End
                // points are still predicted for every soldier checked before it.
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
                
                // Fallback is the first soldier in order, with its predicted end point stored in
                // LastAttackPos.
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
        /// Same selection, but without a lead time and without touching LastAttackPos.
        /// </summary>
        public override SoldierBase FindEnemy()
        {
            SoldierBase target = null;
            List<DistanceSoldier> forwardSoldiers = new List<DistanceSoldier>();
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
                List<DistanceSoldier> tempSoldiers = new List<DistanceSoldier>();
                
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
