/*
 * Serializable per-skill runtime settings that can be edited in the Inspector: lifecycle, attack
 * type, order, trigger flags, cd, target factions and moving types. Assigning AttackType
 * recomputes order from SkillAttack.GetOrder, so any order set earlier is overwritten. Cd is
 * clamped to be non-negative. The two lists are created on demand when null, and the MovingTypes
 * setter strips Fly for near common attacks.
 */
using EVLARO.Core;
using System.Collections.Generic;
using Unity;
using UnityEngine;

namespace Worlds.Battle
{
    [System.Serializable]
    public class SkillData
    {
        [SerializeField]
        SoldierLifeCycle lifeCycle = SoldierLifeCycle.Create;

        [SerializeField]
        SkillAttackType attackType;

        [SerializeField, Header("排序")]
        int order;

        // 在没有目标时移动触发
        public bool TriggerOnNoEnemy = false;

        public bool TriggerOnMove = false;

        public bool TriggerOnDie = false;

        public bool TriggerOnImprison = false;

        // 当有其他技能释放后，触发的技能会立刻执行，在原来的技能执行完成之后执行
        public bool TriggerOnOtherSkillRelase = false;

        [SerializeField]
        float cd;

        [SerializeField, Header("攻击的阵营")]
        List<Faction> factions = new List<Faction>();

        [SerializeField, Header("攻击的移动类型")]
        List<MovingType> movingTypes = new List<MovingType>();

        // 是否激活的同时自动执行run方法
        public bool AutoRun = true;

        // 占用技能队列指定时间
        public bool OccupyQueue = true;

        //释放成功后先不刷新cd（用作带持续时间的技能在持续时间内不刷新CD 并且设置IsActive失败）
        public bool AutoRefreshCd = true;

        // 未找到行配置时，是否报错
        public bool WarnOnLoseConfig = true;

        public SoldierLifeCycle LifeCycle
        {
            get
            {
                return lifeCycle;
            }
            set
            {
                lifeCycle = value;
            }
        }

        public SkillAttackType AttackType
        {
            get
            {
                return attackType;
            }
            set
            {
                attackType = value;
                // Set AttackType before Order when a custom order is wanted, or this call replaces
                // it.
                SetOrderByAttackType();
            }
        }

        public void SetOrderByAttackType()
        {
            order = SkillAttack.GetOrder(attackType);
        }

        public int Order
        {
            get
            {
                return order;
            }
            set
            {
                order = value;
            }
        }

        public float Cd
        {
            get
            {
                return cd;
            }
            set
            {
                // For example, a negative value such as -2 is stored as 0.
                cd = Mathf.Clamp(value, 0, float.MaxValue);
            }
        }

        public bool IsNearAttack
        {
            get
            {
                return SkillAttack.IsNearAttack(AttackType);
            }
        }

        public bool IsFarAttack
        {
            get
            {
                // Only FarSkill and FarCommonAttack count as far attacks.
                return (AttackType == SkillAttackType.FarSkill || AttackType == SkillAttackType.FarCommonAttack);
            }
        }

        public List<Faction> Factions
        {
            get
            {
                // Guards against a null list left by deserialization or by the setter.
                if (factions == null)
                {
                    factions = new List<Faction>();
                }
                return factions;
            }
            set
            {
                factions = value;
            }
        }

        public List<MovingType> MovingTypes
        {
            get
            {
                if (movingTypes == null)
                {
                    movingTypes = new List<MovingType>();
                }
                return movingTypes;
            }
            set
            {
                if (value == null)
                {
                    // Assigning null stores an empty list.
                    movingTypes = new List<MovingType>();
                    return;
                }
                // Removes Fly from the caller's own list, and only its first occurrence. It
                // depends on AttackType having been set before this assignment.
                if (AttackType == SkillAttackType.NearCommonAttack)
                {
                    value.Remove(MovingType.Fly);
                }
                movingTypes = value;
            }
        }
    }
}
