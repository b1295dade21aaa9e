/*
 * Coordinates a tower's soldier group against enemies reported by the Alert component on the same
 * object. Enter and exit events maintain the Enemys list. Each entry also triggers Divide, which
 * reassigns the nearest member already attacking a crowded target to the newcomer. Every frame,
 * Merge pairs idle, arrived soldiers with enemies, working through enemies bucketed by NearNum,
 * lowest first. The public Merge overload does the same for one soldier. SetAlertTarget is the one
 * place that writes a soldier's alert target and, when needed, its path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Worlds.Battle
{
    /// <summary>
    /// 塔的部分组件
    /// </summary>
    /// <summary>
    /// 【群对象(群组)间事件互通】：
    /// 兵以及他从属的部分 塔结构 代码分包 以及 运行逻辑 
    /// 塔==单向依赖==》兵+组建；
    /// 兵==驱动==》集体警觉事件【执行逻辑触发在兵所从属的塔 上】【预留 区域共享？武力冲击？：兵在从属塔内时内部 战斗行为会触发 塔的 集体警觉，给特定的兵设定攻击】
    /// </summary>
    //新功能需要三种成员（apple方案）：友军方成员列表、敌军方成员列表、无优先目标时的归属点
    //[兵LOD会影响如何更新：移动目标、警觉检测逻辑的开关]
    [RequireComponent(typeof(Alert))]
    public class GroupAlearComp : MonoBehaviour
    {
        /// <summary>
        /// Assigned by GeneralTowerBehaviour.Building to the tower's bottom-soldier list, so both
        /// refer to the same list. The per-frame Merge and OnEnemyExit return early while it is
        /// null.
        /// </summary>
        public List<SoldierBase> Group;

        [SerializeField]
        private Alert _alert;

        /// <summary>
        /// Enemies currently inside the alert range. OnEnemyEnter keeps the list free of
        /// duplicates.
        /// </summary>
        public List<SoldierBase> Enemys = new List<SoldierBase>();

        void Awake()
        {
            // Both handlers are attached to the serialized Alert reference when the component
            // wakes.
            _alert.OnEnter += OnEnemyEnter;
            _alert.OnExit += OnEnemyExit;
        }

        public void OnEnemyExit(SoldierBase obj)
        {
            // Leaves are ignored until a group is bound, and then Enemys is not updated either.
            if (Group == null)
                return;
            // Each member's skill manager is told of the exit by index. Members whose group-attack
            // target has that index get their target cleared.
            Enemys.Remove(obj);

            foreach (var s in Group)
            {
                if (s == null || s.skillManager == null)
                    continue;
                //通知每个兵敌方列表移除
                s.skillManager.OnEnemyExit(obj.SoldierIndex);
                //如果一个正在攻击集合附近的兵的组里面有 这个组要丢弃的对象，将这个兵的组攻击目标消除
                if (s.skillManager.IsInGroupAttack && s.skillManager.GroupAlertTarget.SoldierIndex == obj.SoldierIndex)
                {
                    SetAlertTarget(s, null);
                }
            }
        }

        private void OnEnemyEnter(SoldierBase obj)
        {
            if (!Enemys.Contains(obj)) //取消加入内部循环避免：循环中 Group随时都会新增员，有引用修改已经装进的结构
                Enemys.Add(obj);

            // Divide runs on every enter event, even for an enemy that was already listed.
            Divide(obj);
        }

        private void Update()
        {
            Merge();
        }

        /// <summary>
        /// 兵分离逻辑
        /// </summary>
        private void Divide(SoldierBase enemy)
        {
            // Candidates are only members already in a group attack on a target whose NearNum is
            // above one. The one closest to the new enemy in 2D is redirected to it.
            var friends = FreeFriend();
            if (friends.Count == 0) return;

            var distanceSoldier = new List<DistanceSoldier>();
            foreach (var friend in friends)
            {
                if (friend == null)
                    continue;
                distanceSoldier.Add(new DistanceSoldier()
                {
                    soldier = friend,
                    //只考虑了二维位置，其实与兵的高度(Z坐标)密切相关
                    distance = (friend.LocalPos - enemy.LocalPos).magnitude //取得距离值并插入列表
                });
            }
            // The sort is ascending by distance, so element 0 is the nearest member.
            distanceSoldier.Sort((a, b) => { return a.distance.CompareTo(b.distance); }); //【工作中排序是双向的，有升序】 
            SetAlertTarget(distanceSoldier[0].soldier, enemy);
        }

        private void Merge()
        {
            //是否为空
            if (Group == null || Group.Count == 0)
                return;
            if (Enemys == null || Enemys.Count == 0)
                return;
            // While isMergeing is set, a nested call returns at once instead of rebuilding the
            // pairing.
            if (isMergeing)
                return;

            isMergeing = true;
            var friends = new List<SoldierBase>();
            foreach (var friend in Group)
            {
                //是否已经死亡
                if (friend == null)
                    continue;
                //实现兵内部功能的塔类的兵 再有兵自己的 实例（代码为了读懂，命名和实体的关系不同）
                if (friend.skillManager == null)
                    continue;
                if (friend.moveComponent == null)
                    continue;
                if (friend.skillManager.IsInGroupAttack)
                {
                    continue;//正在执行团体任务（兵的移动 也是一种任务逻辑）
                }
                // A zero MoveToPathEndTime excludes the soldier here; SetAlertTarget treats the
                // same value as having no move target.
                if (friend.moveComponent.MoveToPathEndTime == 0)
                {
                    continue;
                }
                if (friend.moveComponent.IsMoveing)
                {
                    continue;//最终移动中 不为0 只是 兵之间的外力推出干扰导致的移动
                }
                friends.Add(friend);
            }

            if (friends.Count == 0)
            {
                isMergeing = false;
                return;
            }

            // Enemies are bucketed by NearNum. For example, NearNum values 0, 0 and 2 give buckets
            // {0:[a,b], 2:[c]}.
            Dictionary<int, List<SoldierBase>> tempMerge = new Dictionary<int, List<SoldierBase>>();
            foreach (var enemy in Enemys)
            {

                if (enemy == null)
                    continue;

                var nearNum = enemy.enemyComponent.NearNum;       //逻辑块 最外面只能嵌套面积最大的【坏的逻辑块切分方法，在这鬼代码】

                if (tempMerge.ContainsKey(nearNum))
                {
                    var soldiers = tempMerge[nearNum];
                    soldiers.Add(enemy);
                    tempMerge[nearNum] = soldiers;
                }
                else
                {
                    tempMerge.Add(nearNum, new List<SoldierBase>() { enemy });
                }
            }

            // Each free soldier takes the nearest enemy from the lowest-numbered bucket and
            // removes it from that bucket. With two soldiers and bucket {0:[a,b]}, each gets a
            // different enemy. An emptied bucket is dropped, and the loop stops when no buckets
            // remain.
            foreach (var friend in friends)
            {
                if (tempMerge.Count == 0)
                    break;
                List<int> keyList = new List<int>();
                foreach (var num in tempMerge.Keys)
                {
                    keyList.Add(num);
                }
                keyList.Sort((a, b) => { return a - b; });

                var nearNum = keyList[0];

                var filterenemys = tempMerge[nearNum];
                var distanceSoldier = new List<DistanceSoldier>();
                foreach (var enemy in filterenemys)
                {
                    distanceSoldier.Add(new DistanceSoldier()
                    {
                        soldier = enemy,
                        distance = (enemy.LocalPos - friend.LocalPos).magnitude
                    });
                }

                if (distanceSoldier.Count == 0)
                    break;

                distanceSoldier.Sort((a, b) => { return a.distance.CompareTo(b.distance); }); //【工作中排序是双向的，有升序】 
                var enemy1 = distanceSoldier[0].soldier;
                filterenemys.Remove(enemy1);

                if (filterenemys.Count == 0)
                {
                    tempMerge.Remove(nearNum);
                }

                SetAlertTarget(friend, enemy1);
            }

            isMergeing = false;
        }

        /// <summary>
        /// 指定兵开始合兵动作（兵被命令合兵后，攻击目标丢失后，兵在主动搜索可以合兵的场合下）
        /// 【兵主动合兵时，为了区分缓存多个索敌列表】
        /// (换个角度想：找到最近的对象是否合格由游戏设计而定由程序查找进行)
        /// </summary>
        /// <param name="sourceSoldier">被指定的兵</param>
        public SoldierBase Merge(SoldierBase sourceSoldier)
        {
            // Returns the enemy assigned, or null when the soldier is dead, not in Group, moving,
            // already in a group attack, or no listed enemy has a NearNum of zero or less.
            if (sourceSoldier == null || sourceSoldier.IsDeath)
            {
                return null;
            }

            if (!Group.Contains(sourceSoldier))
            {
                // 兵死亡状态后会被移除 IsDeath = true, 但是逻辑拿到兵后不会进行判断。
                Debug.LogWarning(string.Format("[Merge][{0}]友方成员中不包含发起合兵对象", sourceSoldier.SoldierIndex));
                return null;
            }
            if (sourceSoldier.moveComponent.IsMoveing)
            {
                Debug.Log(string.Format("[Merge][{0}]正在移动中", sourceSoldier.SoldierIndex));
                return null;
            }
            if (sourceSoldier.skillManager.IsInGroupAttack)
            {
                Debug.Log(string.Format("[Merge][{0}]正处于团体战斗中", sourceSoldier.SoldierIndex));
                return null;
            }

            //找寻没有联系的敌方目标(过滤)
            List<SoldierBase> frees = new List<SoldierBase>();
            foreach (var enemy in Enemys)
            {
                if (enemy != null)
                {
                    // Enemies whose NearNum is above zero are skipped, so only unengaged enemies
                    // are considered.
                    if (enemy.enemyComponent.NearNum > 0)
                        continue;
                    frees.Add(enemy);
                }
            }
            if (frees.Count == 0)
            {
                Debug.LogWarning("[Merge]没有可以合兵的敌人");
                return null;
            }

            //排序，找寻距离最近的敌方目标
            var distanceSoldier = new List<DistanceSoldier>();
            foreach (var free in frees)
            {
                distanceSoldier.Add(new DistanceSoldier()
                {
                    soldier = free,
                    distance = (free.LocalPos - sourceSoldier.LocalPos).magnitude
                });
            }
            distanceSoldier.Sort((a, b) => { return a.distance.CompareTo(b.distance); }); //【工作中排序是双向的，有升序】 
            var nearest = distanceSoldier[0].soldier;
            SetAlertTarget(sourceSoldier, nearest);

            return nearest;
        }

        /// <summary>
        /// 获取警觉组成员的战斗对象列表。
        /// 群组共享警戒功能有一个明显的问题，那就是群组中的一半来说有一半战斗目标自己所战斗的对象不相同
        /// 例如：弩车如果四个同时以警戒范围的最左侧为 战斗目标：抱团可能引发效用降低的问题（只有一破一碎）
        /// 优化：战斗目标列表，只能为一个方向的。即：弩车警戒圈条件左侧时，出兵口离得最近的兵是目标，右侧离得最近的兵就是目标（根据归属位置决定）
        /// </summary>
        public Dictionary<int, List<SoldierBase>> AlertDict
        {
            get
            {
                // Built fresh on every read. Keys are enemy SoldierIndex values and values are the
                // members targeting that enemy; for example, two soldiers on enemy 7 give
                // {7:[s1,s2]}.
                Dictionary<int, List<SoldierBase>> dict = new Dictionary<int, List<SoldierBase>>();
                foreach (var friend in Group)
                {
                    if (friend == null)
                        continue;
                    var enemy = friend.skillManager.GroupAlertTarget;

                    if (enemy == null)
                        continue;

                    if (dict.ContainsKey(enemy.SoldierIndex))
                    {
                        var list = dict[enemy.SoldierIndex];
                        list.Add(friend);
                        dict[enemy.SoldierIndex] = list;
                    }
                    else
                    {
                        dict.Add(enemy.SoldierIndex, new List<SoldierBase>() { friend });
                    }
                }
                return dict;
            }
        }

        private void SetAlertTarget(SoldierBase source, SoldierBase target)
        {
            //当兵的移动对象丢失，并且联系到了新的兵，更改兵的坐标目标为这个被迫联系的兵
            if (source.moveComponent.MoveToPathEndTime == 0 && target != null)
            {
                source.moveComponent.SetPath(target.GetEnemyAttackPos(source));
            }
            source.skillManager.SetAlertTarget(target != null ? target : null);
        }

        /// <summary>
        /// Returns non-null members with a skill manager that are in a group attack and whose
        /// current target has a NearNum above 1.
        /// </summary>
        private List<SoldierBase> FreeFriend()
        {
            var frees = new List<SoldierBase>();
            foreach (var friend in Group)
            {
                if (friend == null)
                    continue;
                if (friend.skillManager == null)
                    continue;
                if (!friend.skillManager.IsInGroupAttack)
                    continue;

                if (friend.skillManager.GroupAlertTarget.enemyComponent.NearNum > 1)  //若不止一人，则将兵之间的间隙提前空出来
                {
                    frees.Add(friend);
                }
            }
            return frees;
        }
        private Dictionary<int, int> tempMerge = new Dictionary<int, int>();
        /// <summary>
        /// Set only while the per-frame Merge is pairing soldiers and enemies.
        /// </summary>
        bool isMergeing;

        //设置警觉配置
        public void ResetConfig(Faction[] alertFactions, MovingType[] alertMovingState, float alertRange)
        {
            // Called from GeneralTowerBehaviour.Building with the first bottom soldier's alert
            // factions and moving states and the tower's rally range. These values are written
            // straight into the Alert component.
            _alert.AlertFactions = alertFactions;
            _alert.AlertMovingState = alertMovingState;
            _alert.Range = alertRange;
        }
    }
}
