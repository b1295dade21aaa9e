/*
 * A ranged attack that throws one straight-line bullet at an enemy chosen from the soldiers in
 * range. LogicRun picks a target and a predicted position through CheckEnemy and stops the skill
 * if the position is zero. Otherwise it plays the throw animation at the body's far attack speed.
 * The animation's Attack frame spawns the bullet, plays a sound and raises Cast, and the animation
 * end raises Finish. The skill is inactive while the body is engaged in near attack. Both
 * FindEnemy overloads sort by end point, prefer the first reversed walker in Night Raid mode, and
 * otherwise take the head of the list.
 */
using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Worlds.GameMap;

namespace Worlds.Battle
{
    /// <summary>
    /// 哨兵远程攻击
    /// </summary>
    public class Guard2Attack:SkillComp
    {
        /// <summary>
        /// Time value passed to FindEnemy and GetEndPos in CheckEnemy.
        /// </summary>
        private float laterTime = 0.4f;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarCommonAttack;
            // Offensive bodies may fire while moving; other factions keep the base setting.
            if (_body.Faction == Faction.Offensive)
            {
                Data.TriggerOnMove = true;
            }
        }

        private void OnSoldier_AttackEventFrame()
        {
            // One bullet per attack frame; if this count were larger, CreateBullet would space the
            // bullets 0.1 s apart.
            var atkNum = 1;

            StartCoroutine(CreateBullet(atkNum));
            
            AudioManagerSource.I.PlayAsync(string.Format("SFX_Skill{0}_01", 202));
        }
        
        IEnumerator CreateBullet(int atkNum)
        {
            for (int i = 0; i < atkNum; i++)
            {
                // The sequence stops at the first null attack data, so no later bullet is
                // attempted.
                var attackData = CreateBulletAttackData(BallisticType.Beline, Target, 0, true); 
                if (attackData == null)
                {
                    yield break;
                }
                attackData.CreateBullet(bulletName: null, IsKill: false, prt: null, ReFindEnemy:true);

                yield return new WaitForSeconds(0.1f);
            }
        }

        bool active
        {
            get
            {
                // While the body is locked in near combat, the ranged throw reports inactive so it
                // does not run alongside melee.
                if (_body.enemyComponent.IsInNearAttack)
                {
                    //如果已经锁定近战敌人则不走
                    return false;
                }

                return true;
            }
        }
        
        public override bool IsActive()
        {
            // The base conditions are checked first; the near-combat check can only disable the
            // skill further.
            if (!base.IsActive())
            {
                return false;
            }

            return active;
        }

        public override void LogicRun()
        {
            // CheckEnemy both picks Target and stops the skill on failure, so returning here
            // leaves nothing to undo.
            if (!CheckEnemy())
            {
                return;
            }

            RoteUpdate();

            // The frame callback is set before Play, so this animation's Attack frame reaches
            // onFrameEvent.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            _body.SpineController.Play(SoldierAnimState.AttackThrow, ID, Level, OnAnimPlayEnd, false, _body.FarAttackSpeed);
            
            SetAttackData(BallisticType.Beline);

            TriggerSoldierLifeCycle(SoldierLifeCycle.Ready);
        }
        
        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            // Only the Attack frame spawns a bullet; other frame events are ignored.
            if (obj == SpineAnimFrameEventName.Attack)
            {
                OnSoldier_AttackEventFrame();
                TriggerSoldierLifeCycle(SoldierLifeCycle.Cast);
            }
        }
        
        private void OnAnimPlayEnd()
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }

        public bool CheckEnemy()
        {
            float time = 0;
            float endDis;
            // The timed overload stores its own LastAttackPos, which is then overwritten with the
            // position computed below for the chosen target.
            Target = FindEnemy(laterTime);
            var pos = GetEndPos(Target, ref time, out endDis, laterTime);
            // Vector3.zero counts as no usable position; the skill is stopped with
            // StopSkill(false) and LogicRun returns early.
            if (pos == Vector3.zero)
            {
                StopSkill(false);
                return false;
            }
            LastAttackPos = pos;
            // The chosen target is written into the current attack data as well as into Target.
            _attackData.Target = Target;
            return true;
        }

        public override SoldierBase FindEnemy(float waitTime)
        {
            SoldierBase soldier = null;
            List<DistanceSoldier> source = new List<DistanceSoldier>();
            //如果是敌人则找自己前面的
            if (_body.Faction == Faction.Offensive)
            {
                // Offensive bodies use the default second argument and others pass false; both
                // lists are sorted by end point.
                source = RangeSoldiers(SoldierSortType.EndPoint);
            }
            else
            {
                source = RangeSoldiers(SoldierSortType.EndPoint, false);
            }
            
            if (source.Count > 0)
            {
                // tempSoldiers is a copy of source in the same order.
                List<DistanceSoldier> tempSoldiers = new List<DistanceSoldier>();

                source.ForEach(s =>
                {
                    tempSoldiers.Add(s);
                });
                float curDis = 0;
                float endDis = 0;
                DistanceSoldier item = null;
                Vector3 tarPos = Vector3.zero;
                //夜袭模式下优先攻击敌人第一，敌人第一的判定规则为找到最接近主堡的独自行走的敌人
                if (_world.SceneConfig.SceneMode == SceneMode.NightRaid)
                {
                    // In Night Raid mode, the first candidate in end-point order whose movement is
                    // reversed wins, even if candidates come before it.
                    for (int i = 0; i < tempSoldiers.Count; i++)
                    {
                        DistanceSoldier temp = tempSoldiers[i];
                        //预测怪物线实际末端位置，以及两者距离差距
                        tarPos = GetEndPos(temp.soldier, ref curDis, out endDis, laterTime);
    
                        if (temp.soldier.moveComponent.IsReverse)
                        {
                            //如果配置了优先索敌则找第一个
                            item = temp;
                            soldier = item.soldier;
                            LastAttackPos = tarPos;
                            break;
                        }
                    }
                }
                
                if (item == null)
                {
                    //根据射击点到目标镜像点边缘的距离排序
                    foreach (DistanceSoldier temp in tempSoldiers)
                    {
                        //预测怪物线实际末端位置，以及两者距离差距
                        tarPos = GetEndPos(temp.soldier, ref curDis, out endDis, laterTime);
    
                        item = temp;
                        soldier = item.soldier;
                        LastAttackPos = tarPos;
                        break;
                    }
                }
                if (item == null)
                {
                    return null;
                }
            }
            // Returns null when no soldier is in range, and LastAttackPos is left unchanged in
            // that case.
            return soldier;
        }
        
        /// <summary>
        /// Makes the same choice as the timed overload, but calls GetEndPos without the time
        /// argument and never writes LastAttackPos.
        /// </summary>
        public override SoldierBase FindEnemy()
        {
            SoldierBase soldier = null;
            List<DistanceSoldier> source = new List<DistanceSoldier>();
            //如果是敌人则找自己前面的
            if (_body.Faction == Faction.Offensive)
            {
                source = RangeSoldiers(SoldierSortType.EndPoint);
            }
            else
            {
                source = RangeSoldiers(SoldierSortType.EndPoint, false);
            }
            
            if (source.Count > 0)
            {
                List<DistanceSoldier> tempSoldiers = new List<DistanceSoldier>();

                source.ForEach(s =>
                {
                    tempSoldiers.Add(s);
                });
                float curDis = 0;
                float endDis = 0;
                DistanceSoldier item = null;
                //夜袭模式下优先攻击敌人第一，敌人第一的判定规则为找到最接近主堡的独自行走的敌人
                if (_world.SceneConfig.SceneMode == SceneMode.NightRaid)
                {
                    for (int i = 0; i < tempSoldiers.Count; i++)
                    {
                        DistanceSoldier temp = tempSoldiers[i];
                        //预测怪物线实际末端位置，以及两者距离差距
                        GetEndPos(temp.soldier, ref curDis, out endDis);
    
                        if (temp.soldier.moveComponent.IsReverse)
                        {
                            //如果配置了优先索敌则找第一个
                            item = temp;
                            soldier = item.soldier;
                            break;
                        }
                    }
                }
                
                if (item == null)
                {
                    //根据射击点到目标镜像点边缘的距离排序
                    foreach (DistanceSoldier temp in tempSoldiers)
                    {
                        //预测怪物线实际末端位置，以及两者距离差距
                        GetEndPos(temp.soldier, ref curDis, out endDis);
    
                        item = temp;
                        soldier = item.soldier;
                        break;
                    }
                }
                if (item == null)
                {
                    return null;
                }
            }
            return soldier;
        }
    }
}
