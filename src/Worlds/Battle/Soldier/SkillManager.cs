/*
 * Keeps a soldier's skill components, which live as child objects, in step with its config and
 * runs them. Init removes components whose ID is not configured and adds or resets every
 * configured skill. Each frame, Update first lets Check cancel a melee skill whose target has
 * gone; then, if no skill is running, it starts the ready skill with the highest Order. Attack,
 * death, frame and enemy events are passed to every component. A group alert target and an
 * urgent-haste charge are kept as shared state.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Spine.Unity;

namespace Worlds.Battle.Soldier
{
    /// <summary>
    /// 技能组件管理
    /// </summary>
    public class SkillManager : MonoBehaviour
    {
        public SoldierBase soldier;

        public BattleWorld World;

        [Header("技能列表")]
        [SerializeField]
        private List<SkillComp> _skillComps = new List<SkillComp>();



        [Header("当前使用的技能")]
        [SerializeField]
        private SkillComp currentSkill;

        public SkillComp CurrentSkill
        {
            get => currentSkill;
            set
            {
                // Clearing the current skill also clears the soldier's current enemy.
                currentSkill = value;
                if (currentSkill == null)
                {
                    soldier.CurrentEnemy = null;
                }
            }
        }

        public List<SkillComp> Skills => _skillComps;
        public void Init()
        {
            if (soldier == null)
            {
                Debug.LogError("怪物初始失败");
                return;
            }
            World = soldier.World;

            // Indices are collected first and removed in reverse, so earlier removals do not shift
            // later ones. A null Skill_IDs removes every skill.
            Span<int> removeTmp = stackalloc int[_skillComps.Count];
            int removeTmpIdx = 0;
            //删除未在技能列表里的技能
            for (int i = 0; i < _skillComps.Count; i++)
            {
                SkillComp skillComp = _skillComps[i];

                if (soldier.Config.Skill_IDs == null || Array.IndexOf(soldier.Config.Skill_IDs, skillComp.ID) == -1)
                {
                    removeTmp[removeTmpIdx++] = i;
                }
            }

            for (int i = removeTmpIdx - 1; i >= 0; i--)
            {
                int index = removeTmp[i];
                Remove(_skillComps[index]);
            }

            // Every configured ID goes through Add, which resets the components that survived and
            // instantiates the rest; AttackedChar_1 is added whenever a skill list exists.
            if (soldier.Config.Skill_IDs != null)
            {
                var tmpSkills = soldier.Config.Skill_IDs.ToList();
                if (!tmpSkills.Contains(SkillNames.AttackedChar_1))
                {
                    tmpSkills.Add(SkillNames.AttackedChar_1);
                }

                foreach (SkillNames skill_ID in tmpSkills)
                {
                    Add(skill_ID);
                }
            }

            // Reapplies a still-living group alert target to the refreshed components.
            if (IsInGroupAttack)//在团体警戒中
            {
                SetAlertTarget(GroupAlertTarget);
            }

            if (CurrentSkill != null)
            {
                CurrentSkill.StopSkill(false);//怪物重置，之前怪物没有正常停止技能，会导致，场景回收到对象池时，会立马重生，技能部分的Ai未停止，会报错
            }
        }
        public void Update()
        {
            // Nothing runs without a soldier, with auto skill logic off, without a Spine
            // controller or world, or while paused.
            if (soldier == null || !soldier.AutoSkillLogicRun || soldier.SpineController == null) { return; }
            if (soldier == null || soldier.World == null || soldier.World.GamePause) { return; }
            Check();
            if (CurrentSkill != null)//正在释放技能
            {
                return;
            }

            // Only one skill runs at a time; a new one is chosen only after the current one has
            // ended.
            SkillComp skill = CdCoolSkillComps();
            if (skill == null) { return; }
            skill.StartSkill();

        }

        SoldierBase near;
        /// <summary>
        /// Acts only on a running near common attack while the soldier is in melee with a near
        /// enemy. Defenders end it when that enemy leaves the skill's range; other factions end it
        /// when the enemy is no longer in the enemy component. The stop flag turning false means
        /// the skill is ended and the near enemy cleared.
        /// </summary>
        void Check()
        {
            if (CurrentSkill == null)
            {
                return;
            }
            bool stop = true;

            near = soldier.enemyComponent.NearAttackEnemy;
            //技能
            if (soldier.enemyComponent.IsInNearAttack
                && near != null
                && CurrentSkill.Data.AttackType == SkillAttackType.NearCommonAttack)
            {
                if (soldier.Faction == Faction.Defender)
                {
                    if (!CurrentSkill.InRange(near))
                    {
                        stop = false;
                    }
                }
                else if (!soldier.enemyComponent.Contains(near.SoldierIndex))
                {
                    stop = false;
                }
            }

            if (!stop)
            {
                Debug.Log($"[Check][{soldier.SoldierIndex}->{near.SoldierIndex}]停止技能, {CurrentSkill.ID}");
                CurrentSkill.StopSkill(false);
                soldier.enemyComponent.NearAttackEnemy = null;

            }


        }


        /// <summary>
        /// Refreshes each component's Active and canRun as a side effect. A candidate must be
        /// cooled down, runnable and not player-cast, and once the soldier is dead only
        /// TriggerOnDie skills count. The highest Order wins and a tie keeps the earlier skill,
        /// e.g. orders 2, 5, 5 pick the second. Returns null when none qualifies.
        /// </summary>
        public SkillComp CdCoolSkillComps()
        {
            Span<int> actSkillIdxs = stackalloc int[_skillComps.Count];
            var actSkillCount = 0;
            for (int i = 0; i < _skillComps.Count; i++)
            {
                SkillComp skillComp = _skillComps[i];

                if (skillComp.Data.TriggerOnDie == false && soldier.IsDeath)
                {
                    continue;
                }

                skillComp.Active = skillComp.IsActive();

                if (skillComp.Active)
                {
                    if (skillComp.IsCdCool)
                    {
                        skillComp.canRun = skillComp.CanRun();
                        if (skillComp.canRun && skillComp.SkillConfig.PlayerCast == false)
                        {
                            actSkillIdxs[actSkillCount++] = i;
                        }
                    }
                }

            }


            if (actSkillCount > 0)
            {
                var maxIdx = actSkillIdxs[0];
                var maxOrder = _skillComps[maxIdx].Data.Order;
                for (int i = 1; i < actSkillCount; i++)
                {
                    var targetSkillIdx = actSkillIdxs[i];
                    var order = _skillComps[targetSkillIdx].Data.Order;
                    if (order > maxOrder)
                    {

                        maxIdx = targetSkillIdx;
                        maxOrder = order;
                    }

                }

                return _skillComps[maxIdx];
            }
            return null;
        }




        /// <summary>
        /// 添加技能
        /// </summary>
        /// <param name="id"></param>
        public SkillComp Add(SkillNames id, int level = 1)
        {
            // An existing component with this ID is reused; otherwise the prefab from DataManager
            // is instantiated under this object and named after its ID.
            SkillComp skillComp = _skillComps.Find(c => c.ID == id);
            if (skillComp == null)
            {
                SkillPrefab skillPrefab = soldier.World.Part<DataManager>().SkillPrefabs[id];
                if (skillPrefab == null)
                {
                    Debug.LogWarning($"缺少技能配置.技能id:{id}");
                    return null;
                }
                Transform skillObj = Instantiate(skillPrefab.Prefab, this.transform).transform;
                skillObj.name = skillPrefab.ID.ToString();

                skillComp = skillObj.GetComponent<SkillComp>();

                if (skillComp == null)
                {
                    Debug.LogWarning($"添加技能失败.id:{id}");
                    return null;
                }

                _skillComps.Add(skillComp);
            }
            // Runs for both new and reused components: config and level are reset, and the alert
            // component is built before the skill is activated and OnAlertComponentInit is called.
            skillComp.ResetConfig(soldier, World, id);
            skillComp.Level = level;
            skillComp.InitAlertComponent();
            skillComp.SetActive(true);
            skillComp.OnAlertComponentInit();
            return skillComp;
        }

        /// <summary>
        /// 移除技能
        /// </summary>
        /// <param name="id"></param>
        public void Remove(SkillNames id)
        {
            // Logs a warning and does nothing when no component has this ID.
            SkillComp skillComp = Get(id);
            Remove(skillComp);
        }

        /// <summary>
        /// 移除技能
        /// </summary>
        /// <param name="skill"></param>
        private void Remove(SkillComp skill, bool removeFromComps = true)
        {
            if (skill == null)
            {
                Debug.LogWarning($"删除技能组件，失败");
                return;
            }
            Destroy(skill.gameObject);
            // removeFromComps is false only from RemoveAll, which clears the list after its loop
            // instead of shrinking it while indexing.
            if (removeFromComps)
            {
                _skillComps.Remove(skill);
            }
        }

        public void RemoveAll()
        {
            for (int i = 0; i < _skillComps.Count; i++)
            {
                var skillComp = _skillComps[i];
                Remove(skillComp, false);
            }

            _skillComps.Clear();
        }
        /// <summary>
        /// 攻击其他开始时，调用技能，查看是否会影响目标
        /// </summary>
        /// <param name="attackData"></param>
        /// <returns>修正后的伤害</returns>
        public float BeforeAttackOther(BulletAttackData attackData)
        {
            // Each component may change the hurt value or end the chain. The loop stops before the
            // next component once NextCal is false or hurt is zero or less, and the final hurt is
            // returned.
            for (int i = 0; i < _skillComps.Count; i++)
            {
                SkillComp comp = _skillComps[i];
                if (!attackData.NextCal || attackData.Hurt <= 0) { break; }
                comp.BeforeAttackOther(attackData);
            }
            return attackData.Hurt;
        }
        /// <summary>
        /// 攻击没打中目标
        /// </summary>
        /// <param name="attackData"></param>
        /// <param name="type"></param>
        public void AttackOtherMiss(BulletAttackData attackData, AttackTargetMissType type)
        {
            // Every component is notified, with no early exit.
            for (int i = 0; i < _skillComps.Count; i++)
            {
                var comp = _skillComps[i];
                comp.AttackOtherMiss(attackData, type);
            }
        }

        /// <summary>
        /// 被攻击中，计算技能效果
        /// </summary>
        /// <param name="attackData"></param>
        public float BeAttacked(BulletAttackData attackData)
        {
            // Same chain as BeforeAttackOther, applied to incoming attacks.
            for (int i = 0; i < _skillComps.Count; i++)
            {
                SkillComp comp = _skillComps[i];
                if (!attackData.NextCal || attackData.Hurt <= 0) { break; }
                comp.BeAttacked(attackData);
            }
            return attackData.Hurt;
        }
        /// <summary>
        /// 士兵技能-死亡
        /// </summary>
        public void OnDeath()
        {
            // The running skill is stopped before the death callbacks run.
            if (CurrentSkill != null)
            {
                CurrentSkill.StopSkill(false);
            }

            //执行技能的死亡真逻辑
            foreach (SkillComp comp in _skillComps)
            {
                comp.OnDeath();
            }
        }

        /// <summary>
        /// 士兵技能-死亡延时执行
        /// </summary>
        public void AfterDeath()
        {
            foreach (SkillComp comp in _skillComps)
            {
                comp.AfterDeath();
            }
        }


        public void OnSkillStop(SkillComp comp)
        {
            // Every component with a different ID learns that comp stopped.
            foreach (SkillComp _comp in _skillComps)
            {
                if (_comp.ID != comp.ID)
                {
                    _comp.OnSkillStop(comp);
                }
            }
        }



        /// <summary>
        /// 尸体消失后通知
        /// </summary>
        public void OnCorpseDisappear()
        {
            for (int i = 0; i < _skillComps.Count; i++)
            {
                _skillComps[i].OnCorpseDisappear();
            }
        }

        /// <summary>
        /// 技能-动作帧事件
        /// </summary>
        /// <param name="arg1"></param>
        public void OnFrameEvent(SpineAnimFrameEventName arg1)
        {
            for (int i = 0; i < _skillComps.Count; i++)
            {
                _skillComps[i].OnFrameEvent(arg1);
            }
        }

        public void OnAttackOtherDeath(BulletAttackData attackData)
        {
            foreach (SkillComp comp in _skillComps)
            {
                comp.OnAttackOtherDeath(attackData);
            }

        }

        public SkillComp Get(SkillNames id)
        {
            // Returns the first match, or null.
            return _skillComps.Find(s => s.ID == id);
        }

        /// <summary>
        /// 是否集体攻击中
        /// </summary>
        [Header("是否集体攻击中")]
        [SerializeField]
        private bool isInGroupAttack;


        /// <summary>
        /// 团体警戒敌人
        /// </summary>
        [Header("团体警戒敌人")]
        public SoldierBase GroupAlertTarget;

        public bool IsInGroupAttack
        {
            get
            {
                // Recomputed on every read: true only while a target is set and alive. The result
                // is also stored in the serialized field.
                isInGroupAttack = GroupAlertTarget != null && GroupAlertTarget.IsDeath == false;

                return isInGroupAttack;
            }
        }

        /// <summary>
        /// 设置技能目标敌人
        /// </summary>
        /// <param name="target"></param>
        public void SetAlertTarget(SoldierBase target)
        {
            // Components with a non-automatic alert get a target list holding only this soldier's
            // index, or an empty list for null.
            foreach (SkillComp skill in _skillComps)
            {
                if (skill.alertComponent == null) { continue; }
                if (!skill.alertComponent.AutoAlert)//非自动警戒
                {
                    if (target == null)
                    {
                        skill.alertComponent.Targets = new List<int>();
                    }
                    else
                    {
                        skill.alertComponent.Targets = new List<int> { target.SoldierIndex };
                    }
                }
            }


            // Evaluated before assignment, so IsInGroupAttack still refers to the old target. The
            // taunt is dropped when the new target is null or dead, or when it differs from a
            // living old target.
            if (target == null || target.IsDeath || (IsInGroupAttack && target.SoldierIndex != GroupAlertTarget.SoldierIndex))
            {
                soldier.enemyComponent.RemoveRidicule();
            }

            GroupAlertTarget = target;

            // A living new target is then taunted.
            if (IsInGroupAttack)
            {
                soldier.enemyComponent.Ridicule(GroupAlertTarget);
            }
        }

        /// <summary>
        /// 敌人离开
        /// </summary>
        /// <param name="index"></param>
        public void OnEnemyExit(int index)
        {
            foreach (SkillComp skill in _skillComps)
            {
                if (skill.alertComponent == null) { continue; }
                // Each alert list is replaced by a new list without the departed index.
                skill.alertComponent.Targets = skill.alertComponent.Targets.FindAll(i => i != index);
            }
        }

        /// <summary>
        /// 敌人是否在技能点击范围内
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public bool InSkillRange(SoldierBase target)
        {
            foreach (SkillComp skill in _skillComps)
            {
                if (skill.InRange(target)) { return true; }
            }

            return false;
        }

        /// <summary>
        /// Counts only far skills that do not trigger without enemies and that have alert targets.
        /// Returns true when DataManager returns at least one of those targets, with filterMoveing
        /// passed through.
        /// </summary>
        public bool HaveFarAttakSkill(bool filterMoveing)
        {
            foreach (SkillComp skill in _skillComps)
            {
                if (skill.Data.IsNearAttack || skill.Data.TriggerOnNoEnemy) { continue; }
                if (skill.alertComponent == null) { continue; }
                List<int> ts = skill.alertComponent.Targets;
                if (ts.Count == 0) { continue; }
                var enemyCount = soldier.World.Part<DataManager>().GetSoldiers(ts, filterMoveing).Count;
                if (enemyCount > 0)
                {
                    return true;
                }
            }

            return false;
        }

        public void StopCurrentSkill(bool IsSkillCast = true)
        {
            // Does nothing without a running skill; IsSkillCast is passed on to StopSkill.
            if (CurrentSkill == null) { return; }
            CurrentSkill.StopSkill(IsSkillCast);
        }

        public void OnAttakRangeChange()
        {
            // Rebuilds every alert component so it picks up the new range.
            for (int i = 0; i < _skillComps.Count; i++)
            {
                _skillComps[i].InitAlertComponent();
            }
        }

        public bool isCanUseWithUrgentHaste = true;

        /// <summary>
        /// While allowed, param is added to skillCanStart. The progress skeleton is found once
        /// among the tower's spines by one of two fixed parent names and then cached. count is
        /// skillCanStart / 20 and plays only above 20 when it differs from currStart, capped at 5
        /// in the clip name. Example: adding 15 three times gives 15 (nothing), 30 (step 1) and 45
        /// (step 2).
        /// </summary>
        public void addWithUrgentHasteProbablily(int param)
        {
            if (isCanUseWithUrgentHaste)
            {
                skillCanStart += param;
                                       //加速游戏技能显示的逻辑
                //情景----怪物没有action、被攻击
                //需求----图片自下往上填充，头部拖尾效果，充满触发技能
                //①在第一次skillCanStart不大于20时-----不显示
                //②skillCanStart不大于20时-----显示②状态及动画跟随进度条变化，当持续这种情况时，不显示②动画；
                //③skillCanStart变化后，显示下一个状态①，然后状态②，如此往复，知道达成条件(又分第一个状态①充满时结束状态和完全充满时状态)
                if (targeSkele == null)
                {
                    foreach (var skeleton in soldier.TowerBase.Spines)
                    {
                        if (skeleton.transform.parent.name == "User_TD_M_4_01_1" || skeleton.transform.parent.name == "User_TD_M_4_01_1_Night")
                        {
                            targeSkele = skeleton;
                            break;
                        }
                    }
                }
                if (targeSkele == null) return;
                int count = skillCanStart / 20;
                if (skillCanStart > 20 && currStart != count)
                {
                    currStart = count;
                    targeSkele.gameObject.SetActive(true);
                    targeSkele.transform.parent.SetAsLastSibling();
                    if (count > 5) count = 5;
                    // Plays the step's one-shot clip, then queues its looping clip.
                    targeSkele.AnimationState.SetAnimation(0, $"2099_1/Token{count}_C", false);
                    Spine.TrackEntry track = targeSkele.AnimationState.AddAnimation(0, $"2099_1/Token{count}_S", true, 0f);
                    // At full charge currStart resets, and the skeleton hides when the queued
                    // looping track raises Complete.
                    if (skillCanStart >= 100)
                    {
                        currStart = 0;
                        track.Complete += (entry) =>
                        {
                            targeSkele.gameObject.SetActive(false);
                        };
                    }
                }
            }

        }
        /// <summary>
        /// Charge that CanStartWithUrgentHaste consumes once it reaches 100.
        /// </summary>
        private int skillCanStart = 0;
        /// <summary>
        /// Last token step shown, so each step's clips start only once.
        /// </summary>
        private int currStart = 0;
        public SkeletonGraphic targeSkele = null;
        /// <summary>
        /// Consumes a full charge by resetting it, blocking further charging and returning true;
        /// otherwise returns false and changes nothing.
        /// </summary>
        public bool CanStartWithUrgentHaste()
        {
            bool result = false;
            if (skillCanStart >= 100)
            {
                skillCanStart = 0;
                isCanUseWithUrgentHaste = false;//isCanUseWithUrgentHaste限定只有N个技能可以在场景中使用
                result = true;
            }
            return result;
        }
    }
}
