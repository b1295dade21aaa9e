/*
 * Holds the attackers of one soldier and its own near and far targets. Attackers are SoldierEnemy
 * entries tagged Near or Far; Update refilters them every frame and recounts NearNum, dropping
 * dead attackers and near attackers that no longer aim at this soldier. Ridicule and
 * RemoveRidicule reach into other soldiers' components to register or unregister this soldier, and
 * the soldier field must be set before Add, Filter or the attack checks use it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle.Soldier
{
    public class LeaveSoldier
    {
        public LeaveSoldier(SoldierBase s)
        {
            soldier = s;
            leaveAt = s.World.WorldTime;
        }

        public SoldierBase soldier;
        private float leaveAt;

        /// <summary>
        /// True once more than 3 world-time units have passed since construction: left at 10, it is
        /// overdue at 13.5 but not at 13.
        /// </summary>
        public bool Overdue => soldier.World.WorldTime - leaveAt > 3;
    }

    public class EnemyComponent : MonoBehaviour
    {
        [SerializeField] 
        private SoldierBase nearAttackEnemy;

        [SerializeField]
        private SoldierBase farAttackEnemy;
        
        [Header("当前正在攻击我的敌人")] 
        [SerializeField]
        private List<SoldierEnemy> enemys = new List<SoldierEnemy>();

        [SerializeField]
        [Header("近战敌人数量")]
        public int NearNum = 0;


        public List<SoldierEnemy> Enemys => enemys;


        //当前攻击目标
        public SoldierBase NearAttackEnemy
        {
            get => nearAttackEnemy;
            set => nearAttackEnemy = value;
        }
        
        public SoldierBase FarAttackEnemy
        {
            get => farAttackEnemy;
            set => farAttackEnemy = value;
        }


        public SoldierBase soldier = null;

        private void Update()
        {
            OnNearEnemyChange();
        }

        /// <summary>
        /// Builds a new list instead of editing in place. Far entries survive while alive; Near
        /// entries also need the attacker still in near attack with its NearAttackEnemy either
        /// unset or this soldier.
        /// </summary>
        private List<SoldierEnemy> Filter(List<SoldierEnemy> v)
        {
            List<SoldierEnemy> result = new List<SoldierEnemy>();
            foreach (var soldierEnemy in v)
            {
                SoldierBase s = soldierEnemy.soldier;
                if (s == null || s.IsDeath)
                {
                    continue;
                }

                if (soldierEnemy.type == SoldierEnemyType.Near)
                {
                    if (!s.enemyComponent.IsInNearAttack)
                    {
                        continue;
                    }

                    if (s.enemyComponent.NearAttackEnemy != null && s.enemyComponent.NearAttackEnemy.SoldierIndex != soldier.SoldierIndex )
                    {
                        continue;
                    }
                }

                result.Add(soldierEnemy);
            }

            return result;
        }

        public void Add(SoldierBase enemy, SoldierEnemyType type)
        {
            if (enemy == null)
            {
                return;
            }

            if (enemy.SoldierIndex == soldier.SoldierIndex)
            {
                Debug.LogError($"[EnemyComponent]Add,尝试标记自己为敌人,index:{soldier.SoldierIndex}, type:{type}");
                return;
            }

            // Far attackers are not recorded while this soldier is moving; Near ones are.
            if (soldier.moveComponent.IsMoveing && type == SoldierEnemyType.Far)
            {
                return;
            }

            // An existing entry keeps its place and only changes type. NearNum is recounted when
            // either the old or new type is Near: Far to Near and Near to Far both recount, Far to
            // Far does not.
            int at = Enemys.FindIndex((e) => e.soldier.SoldierIndex == enemy.SoldierIndex);
            SoldierEnemyType old = SoldierEnemyType.None;
            if (at == -1)
            {
                Enemys.Add(new SoldierEnemy(enemy, type));
            }
            else
            {
                old = Enemys[at].type;
                Enemys[at].type = type;
            }

            if (old == SoldierEnemyType.Near || type == SoldierEnemyType.Near)
            {
                OnNearEnemyChange();
            }
        }

        private void OnNearEnemyChange()
        {
            enemys = Filter(enemys);
            // Counts after filtering, so NearNum only reflects attackers still engaged.
            NearNum = enemys.FindAll(s => s.type == SoldierEnemyType.Near).Count;
        }

        /// <summary>
        /// Removing a Far entry skips the recount; the next Update refreshes NearNum anyway.
        /// </summary>
        public void Remove(int index)
        {
            SoldierEnemy soldierEnemy = Enemys.Find((e) => e.soldier.SoldierIndex == index);
            if (soldierEnemy != null)
            {
                enemys.Remove(soldierEnemy);
                if (soldierEnemy.type == SoldierEnemyType.Near)
                {
                    OnNearEnemyChange();
                }
            }
        }


        /// <summary>
        /// Runs RemoveRidicule with IsSkillCast false, the flag it hands to StopCurrentSkill.
        /// </summary>
        public void OnDeath()
        {
            RemoveRidicule(false);
        }


        //移除自己置顶的敌人
        public void RemoveRidicule(bool IsSkillCast = true)
        {
            // Each enemy's own component drops this soldier and clears any target pointing here; a
            // near target also clears that enemy's current skill target and attack data target so
            // it stops aiming at this soldier.
            for (int i = 0; i < Enemys.Count; i++)
            {
                SoldierEnemy enemy = Enemys[i];
                EnemyComponent enemyComponent = enemy.soldier.enemyComponent;
                enemyComponent.Remove(soldier.SoldierIndex);

                if (enemyComponent.NearAttackEnemy != null && enemyComponent.NearAttackEnemy.SoldierIndex == soldier.SoldierIndex)
                {
                    enemyComponent.NearAttackEnemy = null;
                    if (enemy.soldier.skillManager.CurrentSkill != null)
                    {
                        enemy.soldier.skillManager.CurrentSkill.Target = null;
                        enemy.soldier.skillManager.CurrentSkill._attackData.Target = null;
                    }
                }
                if (enemyComponent.FarAttackEnemy != null && enemyComponent.FarAttackEnemy.SoldierIndex == soldier.SoldierIndex)
                {
                    enemyComponent.FarAttackEnemy = null;
                }
            }

            // Clearing happens after the loop, since the loop reads Enemys; then this soldier's
            // own targets, current skill and group alert target are reset.
            Enemys.Clear();

            NearAttackEnemy = null;
            FarAttackEnemy = null;

            soldier.skillManager.StopCurrentSkill(IsSkillCast);
            soldier.skillManager.GroupAlertTarget = null;
        }

        /// <summary>
        /// Makes the owning soldier near-target the given one, adds itself to that soldier's
        /// attackers as Near, and halts the target's movement; a dead target is ignored.
        /// </summary>
        public void Ridicule(SoldierBase target)
        {
            if (target.IsDeath)
            {
                return;
            }

            soldier.enemyComponent.NearAttackEnemy = target;
            target.enemyComponent.Add(soldier, SoldierEnemyType.Near);
            target.moveComponent.Stop("被嘲讽");
        }

        /// <summary>
        /// Returns the first Near attacker in list order, or null when there is none.
        /// </summary>
        public SoldierBase GetNear()
        {
            List<SoldierBase> nears = new List<SoldierBase>();
            foreach (var soldierEnemy in Enemys)
            {
                if (soldierEnemy.type != SoldierEnemyType.Near)
                {
                    continue;
                }
                nears.Add(soldierEnemy.soldier);
            }

            if (nears.Count == 0)
            {
                return null;
            }

            return nears[0];
        }

        public bool Contains(int soldierIndex)
        {
            int idx = Enemys.FindIndex((e) => e.soldier.SoldierIndex == soldierIndex);
            return idx != -1;
        }

        /// <summary>
        /// Defenders judge by their own NearAttackEnemy being set, alive and not Invisible; other
        /// factions only need NearNum above zero.
        /// </summary>
        public bool IsInNearAttack
        {
            get
            {
                if (soldier.Faction == Faction.Defender)
                {
                    if (NearAttackEnemy == null
                        || NearAttackEnemy.IsDeath
                        || NearAttackEnemy.MovingType == MovingType.Invisible)
                    {
                        return false;
                    }
                }
                else
                {
                    if (NearNum == 0)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Reading this can clear FarAttackEnemy when the target no longer lists this soldier as an
        /// enemy or falls out of skill range; a dead target returns false but stays set.
        /// </summary>
        public bool IsInFarAttack
        {
            get
            {
                if (FarAttackEnemy == null
                || FarAttackEnemy.IsDeath)
                {
                    return false;
                }

                if (!FarAttackEnemy.enemyComponent.Contains(soldier.SoldierIndex))
                {
                    FarAttackEnemy = null;
                    return false;
                }

                if (!soldier.skillManager.InSkillRange(FarAttackEnemy))
                {
                    FarAttackEnemy = null;
                    return false;
                }

                return true;
            }
        }

    }
}
