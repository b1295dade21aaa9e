/*
 * Base for a timed effect on a soldier, reached through its BuffManager. Init applies movement or
 * skill stops for control types, loads the optional visual prefab and stamps the start times. Each
 * TryRun call expires the buff after KeepTime, runs LogicRun every StepTime up to maxRunTime times
 * (0 means unlimited), and pins the visual to a bone. Attack deals damage only for the
 * damage-over-time types; subclasses such as Injured extend it.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Worlds.Battle
{
    [Serializable]
    public class BuffBase
    {
        public BuffManager manager;
        public SoldierBase fromSoldier;
        public TowerBase fromTower;
        public SkillNames skillId;
        public BuffId BuffId;
        public bool FromTalent;

        public GameObject obj;
        public float startAt;
        public float lastRunAt;
        public int maxRunTime;
        public int runTime;

        public SoldierBase soldier { get { return manager.soldier; } }
        /// <summary>
        /// async void: the time stamps are written only after the optional prefab load completes.
        /// TryRun skips the KeepTime expiry while startAt is still 0.
        /// </summary>
        public virtual async void Init()
        {
            if (StopMoveTypes.Contains(this.BuffId.Type))
            {
                soldier.moveComponent?.Stop($"buff:{this.BuffId.Type}", true);
            }

            if (StopSkillTypes.Contains(BuffId.Type))
            {
                soldier.skillManager?.StopCurrentSkill(true);
            }

            // A visual is only loaded when none is assigned yet and BuffId names a prefab.
            if (obj == null && !string.IsNullOrEmpty(this.BuffId.Prefab))
            {
                try {
                    var prefab = await soldier.World.Part<DataManager>().GetPrefab(PrefabType.Buff, this.BuffId.Prefab);
                    if (prefab != null) {
                        obj = UnityEngine.Object.Instantiate(prefab, manager.transform);
                        //增加帐篷类型的昼夜效果切换
                        if(obj.GetComponent<Battle.Bullet.BulletDayNight>() != null)
                        {
                            obj.GetComponent<Battle.Bullet.BulletDayNight>().Init();
                        }
                    }
                    if (this.BuffId.Prefab == "MoKangGuangHuan_3") {
                        manager.transform.SetAsFirstSibling();
                    }
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError(string.Format("[Buff]Buff初始失败.id:{0}, {1}", this.BuffId.ID, ex));
                    return;
                }
            }
            this.runTime = 0;
            var curTime = soldier.World.WorldTime;
            startAt = curTime;
            lastRunAt = curTime;
        }

        public virtual void TryRun()
        {
            // With startAt 10 and KeepTime 5, the buff is destroyed on the first TryRun at
            // WorldTime 15 or later; a KeepTime of 0 never expires.
            if (this.BuffId.KeepTime > 0f && startAt > 0 &&soldier.World.WorldTime >= startAt + this.BuffId.KeepTime)
            {
                DestoryObj();
                return;
            }

            if (soldier.World.WorldTime >= lastRunAt + this.BuffId.StepTime)
            {
                // Only Attack raises runTime, and only for damage types, so non-damage buffs never
                // reach a nonzero cap.
                if (runTime < maxRunTime || maxRunTime == 0)
                {
                    LogicRun();
                }
            }

            FollowBone();
        }

        /// <summary>
        /// lastRunAt advances even when Attack returns early, so the StepTime pacing continues
        /// either way.
        /// </summary>
        public void LogicRun()
        {
            Attack();
            lastRunAt = soldier.World.WorldTime;
        }

        public virtual void Attack()
        {
            if (soldier.IsDeath) { return; }
            if (!AttackBuffTypeList.Contains(BuffId.Type))
            {
                return;
            }

            AttackCompute.BuffAttack(this.fromSoldier, BuffId, this.soldier, this.BuffId.Value1);

            runTime++;
        }

        /// <summary>
        /// Shared removal path for expiry and for a dead or missing soldier in FollowBone; it also
        /// unregisters the buff from the soldier's manager.
        /// </summary>
        public virtual void DestoryObj()
        {
            if (obj != null)
            {
                UnityEngine.Object.Destroy(obj);
            }

            soldier.buffManager.Remove(this);
        }

        private readonly List<BuffType> StopMoveTypes = new List<BuffType>
        {
            BuffType.Dizziness,
            BuffType.Imprison
        };

        private readonly List<BuffType> StopSkillTypes = new List<BuffType>()
        {
            BuffType.Dizziness
        };

        /// <summary>
        /// Buff types that deal damage on each step through AttackCompute.BuffAttack, using Value1
        /// as the amount.
        /// </summary>
        readonly List<BuffType> AttackBuffTypeList = new List<BuffType>()
        {
            BuffType.Bleed,
            BuffType.Injured,
            BuffType.Burn,
            BuffType.Poisoning
        };

        private void FollowBone()
        {
            if (obj == null)
            {
                return;
            }
            if (soldier == null || soldier.IsDeath)
            { 
                DestoryObj();
                return;
            }
            var flag = false;
            // The node name comes from BuffId.Node, for example "Buff2" for node 2; when the bone
            // is not found, the soldier's own position is used.
            var boneNodePos = soldier.GetBoneNodePos(string.Format("Buff{0}", (int)BuffId.Node), ref flag);
            if (flag)
            {
                obj.transform.position = boneNodePos;
            }
            else
            {
                obj.transform.position = soldier.transform.position;
            }
        }
    }
}
