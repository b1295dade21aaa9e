/*
 * Base behaviour for a soldier's battle skill: it holds the skill's runtime data, its level config
 * and its cooldown, picks and tracks a target, and wraps the start and stop of a cast. ResetConfig
 * binds the body and world and must run first; setting Level then loads the SkillConfig and fills
 * Data.MovingTypes, which InitAlertComponent reads when it builds the alert component from
 * AttackRange and AlertType. CanRun and IsCdCool decide readiness, and StartSkill finds a target,
 * stamps LastRunAt and hands over to the overridable LogicRun. StopSkill restores animation, enemy
 * links and the skill manager's current skill. Cooldown is the shared pair LastRunAt and Data.Cd,
 * measured against world time, and the GetEndPos helpers turn target distance into bullet flight
 * time, gravity and an aim point.
 */
using EVLARO.Core;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Worlds.Battle.Bullet;
using Worlds.Battle.Soldier;
using Worlds.GameMap;
using GameRecordDatas = Worlds.GameMap.GameRecordDatas;

/// <summary>
///  技能组件
/// </summary>
namespace Worlds.Battle
{
    /// <summary>
    /// Derived skills supply the cast logic through the empty virtual hooks here (LogicRun,
    /// OnFrameEvent, BeAttacked, OnDeath and the others), while this class keeps targeting,
    /// cooldown, alert and effect helpers common to every skill.
    /// </summary>
    public abstract class SkillComp : MonoBehaviour
    {
        [SerializeField]
        public SkillData data;
        /// <summary>
        /// Wraps the serialized data field; within this class only ResetConfig replaces it, with a
        /// fresh SkillData.
        /// </summary>
        public SkillData Data
        {
            get { return data; }
            private set
            {
                data = value;
            }
        }

        /// <summary>
        /// This class only clears the flag, in StartSkill and StopSkill; StopSkill reads it to
        /// decide whether the hero-skill cooldown reset runs.
        /// </summary>
        protected bool skillCasted = false;
        public bool SkillCasted => skillCasted;


        [Header("当前目标")]
        [SerializeField]
        private SoldierBase target;
        public SoldierBase Target
        {
            get
            {
                return target;
            }
            // Switching away from a previous target that is still alive removes this body's index
            // from that target's enemy list, so the old target stops counting this attacker; a
            // dead previous target or the same value assigned again skips the removal. The new
            // value, including null, is mirrored into the body's CurrentEnemy.
            set
            {
                var lastTarget = target;
                if (lastTarget != null && !lastTarget.IsDeath && lastTarget != value)
                {
                    lastTarget.enemyComponent.Remove(_body.SoldierIndex);
                }

                target = value;

                _body.CurrentEnemy = target;
            }
        }

        /// <summary>
        /// Backing store for Level; it should be changed through the Level property so the config
        /// is reloaded.
        /// </summary>
        [SerializeField]
        private int level;
        /// <summary>
        /// Both are assigned in ResetConfig and are null until then, so every member that reads
        /// them needs ResetConfig to have run.
        /// </summary>
        protected BattleWorld _world;
        protected SoldierBase _body { get; set; }

        /// <summary>
        /// Filled by SetAttackData; the three-argument GetEndPos and GetMoveEndPos also write a
        /// fallback PredictPos into it when the target is gone.
        /// </summary>
        [HeaderAttribute("攻击数据")]
        public BulletAttackData _attackData;
        /// <summary>
        /// Added lazily to this GameObject by PredictRangeSoldiers and destroyed in StopSkill;
        /// while present, Predict copies its position, flight time and gravity instead of computing
        /// them.
        /// </summary>
        public BulletPredict BulletPredict;

        /// <summary>
        /// Set once in ResetConfig; it keys the config lookup in OnLevelChange and forms the low
        /// half of GetBuffOrigin.
        /// </summary>
        public SkillNames ID { get; private set; }

        [Header("是否激活状态")]
        public bool Active;

        /// <summary>
        /// Aim point last chosen by PredictRangeSoldiers; the GetEndPos variants fall back to it
        /// when they are given no target.
        /// </summary>
        public Vector3 LastAttackPos;
        public AlertComponent alertComponent;
        /// <summary>
        /// Checks are ordered and the first failing one wins: death-release skills always report
        /// false here, a dead body blocks unless TriggerOnDie, moving blocks unless TriggerOnMove,
        /// imprisonment blocks unless TriggerOnImprison, and dizziness blocks regardless of any
        /// flag.
        /// </summary>
        public virtual bool IsActive()
        {
            if (Data.AttackType == SkillAttackType.DeathRelease) // 死亡释放
            {
                return false;
            }
            if (!Data.TriggerOnDie && _body.IsDeath) // 释放
            {
                return false;
            }
            if (!Data.TriggerOnMove && _body.moveComponent != null && _body.moveComponent.IsMoveing) // 移动时释放
            {
                return false;
            }
            if (_body.IsImprison && !Data.TriggerOnImprison)
            {
                return false;
            }
            if (_body.IsDizz)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 技能配置ID
        /// </summary>
        [SerializeField]
        [Header("技能配置")]
        private SkillConfig skillConfig;
        /// <summary>
        /// 技能配置ID
        /// </summary>
        public SkillConfig SkillConfig
        {
            get { return skillConfig; }
            private set
            {
                skillConfig = value;
            }
        }

        /// <summary>
        /// World time of the last cast; cooldown is counted from it. Moving it earlier shortens the
        /// remaining cooldown, and setting it to WorldTime - Cd - 1 makes CdRemain -1, so the skill
        /// counts as cooled at once.
        /// </summary>
        public float LastRunAt { get; set; }

        [Header("CD是否冷却好")]
        [SerializeField]
        private bool isCdCool = true;
        [SerializeField]
        [Header("剩余CD")]
        private float cdRemain = -1;

        /// <summary>
        /// Replacing Data drops any values held in the previous SkillData. Alert factions are
        /// copied from the body config only when it lists at least one. LastRunAt starts at the
        /// current world time, so with Cd 5 an auto skill has CdRemain 5 right after reset and
        /// cannot pass IsCdCool for five seconds.
        /// </summary>
        public virtual void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            _world = world;
            _body = body;

            Data = new SkillData();
            if (_body.Config.AlertFactions != null && _body.Config.AlertFactions.Length > 0)
            {
                Data.Factions = _body.Config.AlertFactions.ToList();
            }

            ID = skill_ID;

            LastRunAt = _world.WorldTime;
        }

        /// <summary>
        /// Alert setup for bodies that do not run skill logic automatically: only an archer tower
        /// body gets an alert component, with AutoAlert forced on and the range centred on the
        /// tower.
        /// </summary>
        void CheckArcher()
        {
            if (_body.TowerBase.TowerType == TowerType.Archer)
            {
                if (AttackRange <= 0)
                {
                    return;
                }
                //创建警戒组件
                if (alertComponent == null)
                {
                    // The prefab key is built from AlertType, so an AlertType of "Foo" loads
                    // "Battle.Comp.Foo"; a missing prefab logs an error and leaves the skill
                    // without an alert component.
                    var pfb = _world.Part<DataManager>().GetPrefab2($"Battle.Comp.{AlertType}");
                    if (pfb == null)
                    {
                        Debug.LogError("警戒组件预制体加载失败");
                        return;
                    }
                    var alertComp = GameObject.Instantiate(pfb, this.transform);
                    alertComponent = alertComp.GetComponent<AlertComponent>();
                }
                // An alert component that already exists is reused on later calls; only its
                // factions, moving types, range and grouping are refreshed.
                if (alertComponent != null)
                {
                    alertComponent.Disable();
                    alertComponent.AlertFactions = Data.Factions.ToArray();
                    alertComponent.AlertMovingTypes = Data.MovingTypes.ToArray();
                    alertComponent.AutoAlert = true;
                    alertComponent.Enable();
                    alertComponent.Range = AttackRange;
                    alertComponent.GroupAlear = _body.GroupAlear;
                    if (_body.TowerBase != null)//箭塔建筑
                    {
                        alertComponent.transform.position = _body.TowerBase.transform.position;
                    }
                }
            }
        }

        /// <summary>
        /// Night-raid skills never get an alert component, bodies without automatic skill logic go
        /// through CheckArcher, and a zero or negative AttackRange also leaves none. Without an
        /// alert component InRange treats every target as in range, CheckRange returns false and
        /// CanRun switches to its enemy-list branch.
        /// </summary>
        public void InitAlertComponent()
        {
            if (Data.AttackType == SkillAttackType.NightRaid)
            {
                return;
            }

            if (!_body.AutoSkillLogicRun)
            {
                CheckArcher();
                return;
            }

            if (AttackRange <= 0)
            {
                return;
            }
            //创建警戒组件
            if (alertComponent == null)
            {
                var pfb = _world.Part<DataManager>().GetPrefab2($"Battle.Comp.{AlertType}");
                if (pfb == null)
                {
                    Debug.LogError("警戒组件预制体加载失败");
                    return;
                }
                var alertComp = GameObject.Instantiate(pfb, this.transform);
                alertComponent = alertComp.GetComponent<AlertComponent>();
            }
            if (alertComponent != null)
            {
                alertComponent.Disable();
                alertComponent.AlertFactions = Data.Factions.ToArray();
                alertComponent.AlertMovingTypes = Data.MovingTypes.ToArray();
                // A ranged body standing free always alerts automatically; a body on a tower, or a
                // melee skill, follows the body's own AutoAlert setting.
                if (!_body.IsOnTower && !Data.IsNearAttack)
                {
                    alertComponent.AutoAlert = true;
                }
                else
                {
                    alertComponent.AutoAlert = _body.AutoAlert;
                }
                alertComponent.Enable();
                alertComponent.Range = AttackRange;
                alertComponent.GroupAlear = _body.GroupAlear;
                // For soldiers placed on a tower the alert circle is moved to the tower's
                // position, so range is measured from the building.
                if (_body.IsOnTower)//箭塔那些建筑上边的战士
                {
                    alertComponent.transform.position = _body.TowerBase.transform.position;
                }
            }
        }
        public virtual void OnAlertComponentInit()
        {

        }

        /// <summary>
        /// Called last by StartSkill and CastSkill, after RoteUpdate has turned the body; derived
        /// skills put the actual cast here.
        /// </summary>
        public virtual void LogicRun()
        {

        }

        /// <summary>
        /// Player-triggered cast: the cooldown restarts now, then the cooldown talent may roll back
        /// part of it.
        /// </summary>
        public virtual void PlayerSkillCast(Vector3 point)
        {
            LastRunAt = _world.WorldTime;
            executeTalentPlayerHeroSkillCD();
        }
        /// <summary>
        /// Fires the balance talent centred on the casting body.
        /// </summary>
        protected void playerSkillCastCastComplete()
        {
            executeTalentShengsitianping(_body.transform.position);
        }

        /// <summary>
        /// 生死天平天赋
        /// </summary>
        private void executeTalentShengsitianping(Vector3 point)
        {
            // Talent data layout as read below: element 0 is the radius and every later element is
            // a buff id; a null array turns the talent off.
            var data = _world.BattleTalentConfig.Shengsitianping;
            if (data == null)
                return;
            var radius = data[0];
            // The capsule is 2r wide and 2r / W_H tall, an ellipse flattened by the same ratio as
            // the battle's ellipse colliders; with r = 3 and a W_H of 2 the size is (6, 3).
            var cs = Physics2D.OverlapCapsuleAll(point, new Vector2(radius * 2, radius * 2 / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
            foreach (var c in cs)
            {
                var s = c.GetComponent<SoldierBase>();
                // Only living defenders whose first BaseHP entry is non-zero receive the talent
                // buffs.
                if (s != null && !s.IsDeath && s.Faction == Faction.Defender && s.Config.BaseHP[0] != 0)
                {
                    for (var i = 1; i < data.Length; i++)
                    {
                        s.buffManager.AddFromTalent(NumberHelper.ToInt32(data[i]));
                    }
                }
            }

            // WaitForCompletion blocks this frame until the Addressables instance exists, so the
            // effect can be positioned and timed on the next lines.
            var prefab = Addressables.InstantiateAsync("Battle/FX/Buff/ShengSiTianPing.prefab", _world.Terrain.transform, false, true).WaitForCompletion();
            prefab.transform.position = _body.transform.position;
            // The effect's lifetime is the keep time of data[1], the first buff id in the list.
            var time = GlobalConfig.BuffIds[NumberHelper.ToInt32(data[1])].KeepTime;
            prefab.GetComponent<DestroyByWorldTime>().Delay = time;
        }

        /// <summary>
        /// 玩家英雄技能cd
        /// </summary>
        private void executeTalentPlayerHeroSkillCD()
        {
            // x is the chance and y the fraction of Cd given back; with x 0.3, y 0.5 and Cd 20,
            // three casts in ten on average move LastRunAt back 10 seconds, leaving 10 seconds of
            // cooldown.
            if (UnityEngine.Random.Range(0f, 1f) < _world.BattleTalentConfig.PlayerHeroSkillCD.x)
            {
                LastRunAt -= Data.Cd * _world.BattleTalentConfig.PlayerHeroSkillCD.y;
            }
        }

        /// <summary>
        /// 设置目标在有效的攻击范围内
        /// </summary>
        private bool TargetInRange
        {
            get
            {
                // False without a target or without an alert component; otherwise the alert
                // component's own range test decides.
                if (Target == null)
                {
                    return false;
                }

                if (alertComponent == null)
                {
                    return false;
                }
                else
                {
                    return alertComponent.InRange(Target);
                }
            }
        }

        /// <summary>
        /// Offensive melee skills keep their facing; every other skill with a target turns the body
        /// toward it, with V2R turning the direction vector into the body's rotation.
        /// </summary>
        public virtual void RoteUpdate()
        {
            //近战的如果有目标不需要转身
            if (_body.Faction == Faction.Offensive && Data.IsNearAttack)
            {
                return;
            }
            if (Target == null)
            {
                return;
            }

            _body.Rotate = SpineAnimUtil.V2R(Target.transform.position - _body.transform.position);
        }

        public virtual void SetActive(bool active)
        {
            if (active)
            {
                // The object is only activated when it is not already active in the hierarchy;
                // deactivation is applied unconditionally.
                if (!this.gameObject.activeInHierarchy)
                {
                    this.gameObject.SetActive(true);
                }
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Collects the soldiers the alert component currently tracks, skips dead ones and pairs
        /// each with its distance from this body. SelfDistance sorts nearest first; EndPoint sorts
        /// by ascending PathLineEndSpace; any other sort type keeps DataManager's order.
        /// </summary>
        public List<DistanceSoldier> RangeSoldiers(SoldierSortType sortType, bool filterMoveing = true)
        {
            var ls = _world.Part<DataManager>().GetSoldiers(alertComponent?.Targets, filterMoveing);
            var sr = new List<DistanceSoldier>();
            foreach (var s in ls)
            {
                if (s.IsDeath)
                {
                    continue;
                }
                var ss = new DistanceSoldier();
                ss.soldier = s;
                ss.distance = (s.LocalPos - _body.LocalPos).magnitude;
                sr.Add(ss);
            }

            if (sr.Count > 0)
            {
                if (sortType == SoldierSortType.SelfDistance)
                {
                    // Distances 5, 2 and 8 come out as 2, 5, 8, so element 0 is the closest.
                    sr.Sort((a, b) => a.distance.CompareTo(b.distance));
                }
                else if (sortType == SoldierSortType.EndPoint)
                {
                    sr.Sort((a, b) => a.soldier.PathLineEndSpace.CompareTo(b.soldier.PathLineEndSpace));
                }
            }

            return sr;
        }

        /// <summary>
        /// 寻找敌人，交给子类实现，带返回值的
        /// </summary>
        /// <returns></returns>
        public virtual SoldierBase FindEnemy()
        {
            if (Data.IsNearAttack && _body.enemyComponent.IsInNearAttack)
            {
                if (_body.enemyComponent.NearAttackEnemy != null)
                {
                    return _body.enemyComponent.NearAttackEnemy;
                }
                if (_body.Faction == Faction.Offensive && _body.enemyComponent.NearNum > 0)
                {
                    return _body.enemyComponent.GetNear();
                }
                return null;
            }

            SoldierBase enemy = null;
            //查找自身范围内的目标
            if (Data.IsNearAttack)
            {
                if (_body.Faction == Faction.Defender)
                {
                    var ls = RangeSoldiers(SoldierSortType.SelfDistance, false);
                    if (ls.Count > 0)
                    {
                        enemy = ls[0].soldier;
                    }
                }
                else
                {
                    enemy = _body.enemyComponent.GetNear();
                }
            }
            else
            {
                //查找全地图可攻击的目标
                var enemys = new List<DistanceSoldier>();
                // Offensive ranged skills pass filterMoveing true to GetSoldiers while defenders
                // pass false; RangeSoldiers forwards the flag unchanged.
                if (_body.Faction == Faction.Offensive)
                {
                    enemys = RangeSoldiers(SoldierSortType.EndPoint, true);
                }
                else
                {
                    enemys = RangeSoldiers(SoldierSortType.EndPoint, false);
                }
                if (enemys.Count > 0)
                {
                    enemy = PredictRangeSoldiers(enemys);
                }
            }
            return enemy;
        }

        /// <summary>
        /// 寻找敌人，交给子类实现，带返回值的
        /// </summary>
        /// <returns></returns>
        public virtual SoldierBase FindEnemy(float waitTime)
        {
            return new SoldierBase();
        }

        /// <summary>
        /// The position argument is not used; the result is true exactly when an alert component
        /// exists.
        /// </summary>
        public bool CheckRange(Vector3 pos)
        {
            if (alertComponent == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// In a night-raid scene the first soldier whose movement is reversed wins; otherwise, or
        /// if none is reversed, the first soldier in the list is taken, which after the caller's
        /// EndPoint sort has the smallest PathLineEndSpace. An empty list returns null.
        /// </summary>
        private SoldierBase PredictRangeSoldiers(List<DistanceSoldier> rangeSoldiers)
        {
            var tempSoldiers = new List<DistanceSoldier>();
            rangeSoldiers.ForEach(s => tempSoldiers.Add(s));
            DistanceSoldier chooseSoldier = null;
            var endPos = Vector3.zero;
            float moveTime = 0f;
            float gravity = 0f;
            if (_world.SceneConfig.SceneMode == SceneMode.NightRaid)
            {
                for (var i = 0; i < tempSoldiers.Count; i++)
                {
                    var s = tempSoldiers[i];
                    // Called for every soldier it scans, so when none is reversed moveTime and
                    // gravity end up holding the last soldier's values until the fallback loop
                    // below recomputes them.
                    GetEndPos(s.soldier, ref moveTime, out gravity);
                    if (s.soldier.moveComponent.IsReverse)
                    {
                        chooseSoldier = s;
                        break;
                    }
                }
            }
            if (chooseSoldier == null)
            {
                // The break makes this take only the first element; the call is there to refresh
                // moveTime and gravity for that soldier.
                foreach (var s in tempSoldiers)
                {
                    GetMoveEndPos(s.soldier, ref moveTime, out gravity);
                    chooseSoldier = s;
                    break;
                }
            }
            if (chooseSoldier == null)
            {
                return null;
            }
            if (BulletPredict == null)
            {
                BulletPredict = gameObject.AddComponent<BulletPredict>();
            }
            // The stored flight time and gravity come from the last loop call, which is made for
            // the chosen soldier; the GetEndPos call on the next line recomputes them from the
            // same inputs into locals that are then discarded.
            BulletPredict.moveTime = moveTime;
            BulletPredict.gravity = gravity;
            BulletPredict.pos = GetEndPos(chooseSoldier.soldier, ref moveTime, out gravity);
            BulletPredict.Origin = _body;
            LastAttackPos = BulletPredict.pos;
            return chooseSoldier.soldier;
        }

        /// <summary>
        /// 范围杀死范围内所有的目标
        /// </summary>
        /// <returns></returns>
        public List<SoldierBase> DamageRangeSoldiers(float damage)
        {
            var ls = _world.Part<DataManager>().GetSoldiers(alertComponent?.Targets);
            var sr = new List<SoldierBase>();
            foreach (var s in ls)
            {
                if (s.IsDeath)
                {
                    continue;
                }
                if ((s.LocalPos - _body.LocalPos).magnitude <= damage)
                {
                    sr.Add(s);
                }
            }

            return sr;
        }

        /// <summary>
        /// 是否处于CD冷却状态
        /// </summary>
        public bool IsCdCool
        {
            get
            {
                bool isCool = true;
                if (!Data.AutoRun)
                {
                    isCool = false;
                }
                else
                {
                    isCool = CdRemain <= 0;
                }
                isCdCool = isCool;
                return isCdCool;
            }
        }

        /// <summary>
        /// A tower part takes its stats from the body of the building skill it belongs to; any
        /// other body uses itself.
        /// </summary>
        private SoldierBase LogicDataSoldier
        {
            get
            {
                if (_body.IsTowerPart && _body.TowerPartBuildSkill != null)
                {
                    return _body.TowerPartBuildSkill._body;
                }
                else
                {
                    return _body;
                }
            }
        }

        /// <summary>
        /// Recomputed on every CdRemain read unless AutoRefreshCd is off, in which case Cd stays at
        /// whatever was last set. Normal attacks copy the attack speed; other skills take the
        /// config Cd minus the body's SkillCD, so a config Cd of 10 with SkillCD 2 gives 8.
        /// </summary>
        public void RefreshCd()
        {
            if (!Data.AutoRefreshCd)
            {
                return;
            }
            if (Data.AttackType == SkillAttackType.NearCommonAttack)
            {
                Data.Cd = LogicDataSoldier.NearAttackSpeed;
            }
            else if (Data.AttackType == SkillAttackType.FarCommonAttack)
            {
                Data.Cd = LogicDataSoldier.FarAttackSpeed;
            }
            else
            {
                Data.Cd = (this.SkillConfig.Cd - LogicDataSoldier.SkillCD);
            }
        }

        /// <summary>
        /// 技能冷却剩余
        /// </summary>
        public float CdRemain
        {
            get
            {
                RefreshCd();
                cdRemain = (Data.Cd - (_world.WorldTime - LastRunAt));
                return cdRemain;
            }
        }

        [SerializeField]
        [Header("攻击范围")]
        private float attackRange = -1;

        /// <summary>
        /// 攻击范围
        /// </summary>
        public float AttackRange
        {
            get
            {
                if (Data.AttackType == SkillAttackType.NearCommonAttack)
                {
                    attackRange = _body.Config.NearAttackRange;
                }
                else if (Data.AttackType == SkillAttackType.FarCommonAttack)
                {
                    attackRange = LogicDataSoldier.FarAttackRange;
                }
                else
                {
                    attackRange = this.SkillConfig.Range;
                }

                return attackRange;
            }
        }

        /// <summary>
        /// Both normal attack types use the body config's alert prefab name; other skills use the
        /// one in their SkillConfig.
        /// </summary>
        public string AlertType
        {
            get
            {
                if (Data.AttackType == SkillAttackType.NearCommonAttack)
                {
                    return _body.Config.Alert;
                }
                else if (Data.AttackType == SkillAttackType.FarCommonAttack)
                {
                    return _body.Config.Alert;
                }
                else
                {
                    return this.SkillConfig.Alert;
                }
            }
        }

        [SerializeField]
        [Header("伤害")]
        Vector2 power = new Vector2(0, 0);

        [SerializeField]
        [Header("是否可运行")]
        public bool canRun;

        /// <summary>
        /// 伤害
        /// </summary>
        public Vector2 Power
        {
            get
            {
                if (this.SkillConfig.DamageType == DamageType.Physics)
                {
                    if (Data.AttackType == SkillAttackType.NearCommonAttack)
                    {
                        power = LogicDataSoldier.NearAttackPower;
                    }
                    else if (Data.AttackType == SkillAttackType.FarCommonAttack)
                    {
                        power = LogicDataSoldier.FarAttackPhysicsPower;
                    }
                    else
                    {
                        power = new Vector2(this.SkillConfig.Damage1, this.SkillConfig.Damage1);
                    }
                }
                else if (this.SkillConfig.DamageType == DamageType.Magic)
                {
                    power = LogicDataSoldier.FarAttackMagicPower;
                }
                else if (this.SkillConfig.DamageType == DamageType.Real)
                {
                    power = new Vector2(this.SkillConfig.Damage1, this.SkillConfig.Damage1);
                }
                return power;
            }
        }

        /// <summary>
        /// 被攻击
        /// </summary>
        public virtual void BeAttacked(BulletAttackData attackData)
        {
        }

        /// <summary>
        /// 攻击目标前置
        /// - 只在发射arrow时触发
        /// </summary>
        /// <param name="attackData"></param>
        public virtual void BeforeAttackOther(BulletAttackData attackData)
        {

        }
        /// <summary>
        /// 攻击目标没命中
        /// </summary>
        /// <param name="attackData"></param>
        public virtual void AttackOtherMiss(BulletAttackData attackData, AttackTargetMissType type)
        {

        }

        /// <summary>
        /// 获取BuffOrigin
        /// </summary>
        /// <returns></returns>
        public long GetBuffOrigin()
        {
            return ((long)this._body.SoldierIndex << 32) + (int)ID;
        }

        /// <summary>
        /// 获取来源技能ID
        /// </summary>
        /// <returns></returns>
        public SkillNames GetPlaySkillId()
        {
            return ID;
        }

        /// <summary>
        /// Skills that fire without an enemy run only when a dead body has TriggerOnDie, or when a
        /// summon skill's body is not silenced. Without an alert component, melee needs engaged
        /// enemies, ranged is held back while engaged in melee, and otherwise any soldier returned
        /// by GetSoldiers(null) is enough. With an alert component, the alert targets must be
        /// non-empty.
        /// </summary>
        public virtual bool CanRun()
        {
            var run = false;
            if (Data.TriggerOnNoEnemy)
            {
                if (Data.TriggerOnDie && _body.IsDeath) // 释放
                {
                    run = true;
                }
                if (Data.AttackType == SkillAttackType.Summon)
                {
                    if (_body.IsSilence)
                    {
                        return false;
                    }
                    run = true;
                }
                return run;
            }
            if (alertComponent == null)
            {
                if (Data.IsNearAttack)
                {
                    run = _body.enemyComponent.NearNum > 0;
                    // No engaged enemy: the locked near enemy is dropped when it is the current
                    // target or when there is no target, and Target is cleared, which also removes
                    // this body from a still-living old target's enemy list.
                    if (run == false)
                    {
                        if (Target != null)
                        {
                            if (_body.enemyComponent.NearAttackEnemy != null &&
                                this.Target.SoldierIndex == _body.enemyComponent.NearAttackEnemy.SoldierIndex)
                            {
                                _body.enemyComponent.NearAttackEnemy = null;
                            }
                        }
                        else
                        {
                            _body.enemyComponent.NearAttackEnemy = null;
                        }
                        Target = null;
                    }
                }
                else if (_body.enemyComponent.NearNum > 0)
                {
                    run = false;
                }
                else
                {
                    run = _world.Part<DataManager>().GetSoldiers(null).Count > 0;
                }
            }
            else
            {
                if (Data.IsNearAttack)
                {
                    run = _world.Part<DataManager>().GetSoldiers(alertComponent?.Targets, false).Count > 0;
                }
                else
                {
                    if (_body.Faction == Faction.Offensive)
                    {
                        // Offensive ranged skills call GetSoldiers without the second argument,
                        // while melee and defender ranged skills pass false.
                        run = _world.Part<DataManager>().GetSoldiers(alertComponent?.Targets).Count > 0;
                    }
                    else
                    {
                        run = _world.Part<DataManager>().GetSoldiers(alertComponent?.Targets, false).Count > 0;
                    }
                }
            }
            return run;
        }

        /// <summary>
        /// Enemy-bound skills look for a target first and stop at once when none is found. A
        /// successful start restarts the cooldown, halts the body's movement, claims the skill
        /// manager's current-skill slot when OccupyQueue is set, resets the life cycle and clears
        /// skillCasted before turning toward the target and running LogicRun.
        /// </summary>
        public void StartSkill()
        {
            if (!Data.TriggerOnNoEnemy)
            {
                Target = FindEnemy();
                if (Target == null)
                {
                    StopSkill();
                    return;
                }
            }

            LastRunAt = _world.WorldTime;
            if (_body.moveComponent != null)
            {
                _body.moveComponent.Stop($"释放技能:{ID}");
            }
            if (Data.OccupyQueue)
            {
                _body.skillManager.CurrentSkill = this;
            }

            TriggerSoldierLifeCycle(SoldierLifeCycle.None);
            skillCasted = false;

            RoteUpdate();
            LogicRun();
        }

        /// <summary>
        /// Ends a skill: clears the Spine frame and end callbacks and the current skill, returns a
        /// living body to a looping idle-type animation, keeps or drops the far-attack link,
        /// destroys the prediction helper, optionally resets the cooldown and finally notifies the
        /// skill manager.
        /// </summary>
        public void StopSkill(bool resetCD = false)
        {
            if (SkillCasted)
            {
                // name is this GameObject's name; after a completed cast of that object, the hero
                // skill's LastRunAt becomes WorldTime - Cd - 1 for the Cd it holds at that moment,
                // leaving its CdRemain at -1.
                if (name == "JingJieLanSheng")
                {
                    var hero = _world.Part<PlayerSkillPart>().Player;
                    var heroSkill = hero.skillManager.Skills.Find(x => x.ID == SkillNames.HeroSkill);
                    heroSkill.LastRunAt = _world.WorldTime - heroSkill.Data.Cd - 1;
                }
            }

            _body.SpineController.OnFrameEvent = null;
            _body.SpineController.OnPlayEnd = null;
            _body.skillManager.CurrentSkill = null;

            if (!_body.IsDeath)
            {
                //这些动画需要stop来恢复
                _body.SpineController.Stop();
                if (Data.IsFarAttack)
                {
                    // The argument says whether the body is offensive; when the skill manager
                    // reports a far attack skill the body returns to a looping Berserk, otherwise
                    // to a looping MoveB.
                    bool have = _body.skillManager.HaveFarAttakSkill(_body.Faction == Faction.Offensive);
                    _body.SpineController.Play(have ? SoldierAnimState.Berserk : SoldierAnimState.MoveB, null, true);
                }
                else
                {
                    _body.SpineController.Play(SoldierAnimState.Idle, null, true);
                }
            }
            // A far normal attack whose target is still alive and inside the alert range stays
            // registered: the body keeps it as its far enemy and is added to the target's enemy
            // list as a far attacker. Otherwise any far-enemy link is dropped.
            if (!Data.TriggerOnNoEnemy && Data.AttackType == SkillAttackType.FarCommonAttack &&
                Target != null && !Target.IsDeath && alertComponent != null && alertComponent.InRange(Target))
            {
                _body.enemyComponent.FarAttackEnemy = Target;
                Target.enemyComponent.Add(_body, SoldierEnemyType.Far);
            }
            else
            {
                if (_body.enemyComponent.FarAttackEnemy != null)
                {
                    _body.enemyComponent.FarAttackEnemy = null;
                }
            }
            if (this.BulletPredict != null)
            {
                UnityEngine.Object.Destroy(this.BulletPredict);
                this.BulletPredict = null;
            }

            TriggerSoldierLifeCycle(SoldierLifeCycle.None);

            // With resetCD, LastRunAt is set so that CdRemain reads Cd minus (Cd + 1), that is -1,
            // and the skill is ready immediately.
            if (resetCD)
            {
                LastRunAt = _world.WorldTime - Data.Cd - 1;
            }
            _body.skillManager.OnSkillStop(this);
            skillCasted = false;
        }

        public virtual void OnSkillStop(SkillComp comp)
        {

        }

        /// <summary>
        /// Only Finish stops the skill; StopSkill itself sets None, which does not call back into
        /// StopSkill, so there is no loop.
        /// </summary>
        public void TriggerSoldierLifeCycle(SoldierLifeCycle lifeCycle)
        {
            Data.LifeCycle = lifeCycle;
            if (lifeCycle == SoldierLifeCycle.Finish)
            {
                StopSkill();
            }
        }

        /// <summary>
        /// 使用技能逻辑执行, 自动技能没有这个功能
        /// </summary>
        public virtual void CastSkill(int enemyID)
        {
            if (enemyID != -1)
            {
                if (!_world.Part<DataManager>().Soldiers.ContainsKey(enemyID))
                {
                    Debug.LogError($"[CastSkill]目标不存在,{enemyID}");
                    return;
                }

                Target = _world.Part<DataManager>().Soldiers[enemyID];
                if (Target.IsDeath)
                {
                    Debug.LogError($"[CastSkill]目标已死,{enemyID}");
                    return;
                }
            }

            RoteUpdate();
            LogicRun();
        }

        /// <summary>
        /// Every assignment reloads the config through OnLevelChange, even when the value is
        /// unchanged.
        /// </summary>
        public virtual int Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
                OnLevelChange();
            }
        }

        /// <summary>
        /// Looks up the config for this ID and level. When none exists it warns if WarnOnLoseConfig
        /// is set and substitutes an empty SkillConfig whose moving types come from the body's
        /// alert moving state, so later reads of SkillConfig do not see null. Either way
        /// Data.MovingTypes is taken from the config.
        /// </summary>
        public virtual void OnLevelChange()
        {
            this.SkillConfig = GlobalConfig.GetSkillConfig(ID, level);
            if (this.SkillConfig == null)
            {
                if (Data.WarnOnLoseConfig) // 少配置表需要向后面的策划预警
                {
                    Debug.LogWarning($"找不到技能配置, 怪物名:{_body.Config.Name}, 技能ID:{ID}, 技能等级:{Level}");
                }

                this.SkillConfig = new SkillConfig();
                this.SkillConfig.MovingTypes = _body.Config.AlertMovingState.ToList();
            }
            Data.MovingTypes = this.SkillConfig.MovingTypes;
        }

        /// <summary>
        /// Swaps the config directly, without touching level or Data.MovingTypes as OnLevelChange
        /// would.
        /// </summary>
        public void SyncBuildOnLevelChange(SkillConfig skillConfig)
        {
            this.SkillConfig = skillConfig;
        }

        /// <summary>
        /// Returns false, leaving _attackData unchanged, when the body is dead, there is no target,
        /// or the target is dead.
        /// </summary>
        public virtual bool SetAttackData(BallisticType ballisticType = BallisticType.None)
        {
            if (_body.IsDeath || Target == null || Target.IsDeath)
            {
                return false;
            }
            _attackData = CreateBulletAttackData(ballisticType);
            return true;
        }

        /// <summary>
        /// The target defaults to the current Target. By default a dead or missing body returns
        /// null while a null or dead target is allowed through; checkTarget adds that check. An
        /// atkPower of 0 means the skill's Power, any other value is used for both components, and
        /// Origin is the logic soldier, so tower parts attack as their building.
        /// </summary>
        public BulletAttackData CreateBulletAttackData(BallisticType ballisticType = BallisticType.None, SoldierBase target = null, float atkPower = 0.0f, bool checkOrigin = true, bool checkTarget = false)
        {
            if (target == null)
            {
                target = Target;
            }
            if (checkOrigin)
            {
                if (_body == null || _body.IsDeath)
                {
                    return null;
                }
            }
            if (checkTarget)
            {
                if (target == null || target.IsDeath)
                {
                    return null;
                }
            }
            return new BulletAttackData()
            {
                SkillComp = this,
                Origin = LogicDataSoldier,
                Target = target,
                BallisticType = ballisticType,
                Power = atkPower == 0 ? Power : new Vector2(atkPower, atkPower),
            };
        }

        /// <summary>
        /// Without an alert component every target, including null, counts as in range; with one,
        /// null is out of range and the component decides the rest.
        /// </summary>
        public bool InRange(SoldierBase target)
        {
            if (alertComponent == null)
            {
                return true;
            }
            if (target == null)
            {
                return false;
            }
            return alertComponent.InRange(target);
        }

        /// <summary>
        /// Coroutine for a spent arrow: only its last child stays visible; after ArrowShowTime of
        /// world time, child 1 (when there are at least two children) is shown and faded out over
        /// ArrowHideTime, and then the object is destroyed. Both waits use world time, not frame
        /// time.
        /// </summary>
        public IEnumerator DestroyBullte(GameObject bullte)
        {
            var childCount = bullte.transform.childCount;
            for (var i = 0; i < childCount; i++)
            {
                var s = bullte.transform.GetChild(i);
                if (i == childCount - 1)
                {
                    s.gameObject?.SetActive(true);
                }
                else
                {
                    s.gameObject?.SetActive(false);
                }

            }
            var delay = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.ArrowShowTime].Single;

            var startTime = _world.WorldTime;
            while (_world.WorldTime - startTime < delay)
            {
                yield return null;
            }

            var delay2 = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.ArrowHideTime].Single;
            var startTime2 = _world.WorldTime;
            if (childCount >= 2)
            {
                var prt = bullte.transform.GetChild(1);
                if (prt == null)
                {
                    yield break;
                }
                prt.gameObject.SetActive(true);
                var graphic = prt.GetComponent<MaskableGraphic>();
                if (graphic == null)
                {
                    yield break;
                }
                while (_world.WorldTime - startTime2 < delay2)
                {
                    var c = graphic.color;
                    // Alpha falls linearly from 1 to 0: with ArrowHideTime 0.5, 0.2 seconds in it
                    // is (0.5 - 0.2) / 0.5 = 0.6.
                    c.a = (delay2 - (_world.WorldTime - startTime2)) / delay2;
                    graphic.color = c;
                    yield return null;
                }
            }
            else
            {
                while (_world.WorldTime - startTime2 < delay2)
                {
                    yield return null;
                }
            }

            GameObject.Destroy(bullte);
        }

        public virtual void OnDeath()
        {
        }

        public virtual void AfterDeath()
        {

        }
        public virtual void OnCorpseDisappear()
        {

        }

        /// <summary>
        /// SpineAnimFrameEventName
        /// </summary>
        /// <param name="arg1"></param>
        public virtual void OnFrameEvent(SpineAnimFrameEventName arg1)
        {
        }

        /// <summary>
        /// A kill by a caster tower body adds every CasterKillAddBuff talent buff to that body.
        /// </summary>
        public virtual void OnAttackOtherDeath(BulletAttackData attackData)
        {
            SoldierBase origin = attackData.Origin;
            if (origin != null && origin.TowerBase != null && origin.TowerBase.TowerType == TowerType.Caster)
            {
                foreach (var buffId in _world.BattleTalentConfig.CasterKillAddBuff)
                {
                    origin.buffManager.AddFromTalent(buffId);
                }
            }

            var data = _world.BattleTalentConfig.CasterKillSubCD;
            // x is added to the thunder hero skill's LastRunAt, at most once per y seconds, with z
            // holding the last trigger time. Since CdRemain = Cd - (now - LastRunAt), an x of -2
            // cuts the remaining cooldown by 2 seconds; an x of 0 turns the effect off.
            if (data.x != 0 && data.z + data.y < _world.WorldTime)//英雄技能冷却
            {
                var hero = _world.Part<PlayerSkillPart>().Player;
                var heroSkill = hero.skillManager.Skills.Find(x => x.ID == SkillNames.LeiPiJiNeng);
                heroSkill.LastRunAt += data.x;
                _world.BattleTalentConfig.CasterKillSubCD.z = _world.WorldTime;
            }
        }

        /// <summary>
        /// Spawns one soldier of the named config under the terrain at a world position, facing
        /// down; an unknown name returns null.
        /// </summary>
        public SoldierBase Summon(string soldierName, Vector3 pos)
        {
            if (!GlobalConfig.SoldierConfigs.ContainsKey(soldierName))
            {
                return null;
            }
            var soldierConfig = GlobalConfig.SoldierConfigs[soldierName];
            var soldier = SoldierBase.Create(_world.Terrain.transform);
            soldier.transform.position = pos;
            soldier.Rotate = SpineAnimUtil.V2R(Vector3.down);
            soldier.ResetConfig(soldierConfig, true);
            return soldier;
        }
        /// <summary>
        /// Returns an empty list when the game is over, CallNum is 0 or the config name is unknown.
        /// Each summoned soldier takes the path data before ResetConfig and its path index after
        /// it, then is announced through Soldier_Create so other systems can register it.
        /// </summary>
        public List<SoldierBase> Summon(SummonSoldier ss)
        {
            var ls = new List<SoldierBase>();
            if (_world.GameOver)
            {
                return ls;
            }

            if (ss.CallNum == 0)
            {
                return ls;
            }

            if (!GlobalConfig.SoldierConfigs.ContainsKey(ss.Call))
            {
                Debug.Log($"[Summon]没有{ss.Call}的配置");
                return ls;
            }
            var soldierConfig = GlobalConfig.SoldierConfigs[ss.Call];
            if (_world == null)
            {
                return ls;
            }

            for (var i = 0; i < ss.CallNum; i++)
            {
                var soldier = SoldierBase.Create(_world.Terrain.transform);
                soldier.LocalPos = ss.pos;
                soldier.TerrainPath = ss.TerrainPath;
                soldier.PathID = ss.PathID;
                soldier.RoadID = ss.RoadID;
                soldier.ResetConfig(soldierConfig, ss.playIdleAnima);
                soldier.moveComponent.CurPathIdx = ss.CurPathIdx;
                soldier.IsSummonSoldier = ss.IsSummonSoldier;

                _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, soldier);
                ls.Add(soldier);
            }
            return ls;
        }

        /// <summary>
        /// Caches the last attacked position of a living target, so after the target dies the last
        /// known point is returned; before any target it is Vector3.zero.
        /// </summary>
        public Vector3 GetTargetAttackedPos()
        {
            if (Target != null && !Target.IsDeath)
            {
                targetAttackedPos = Target.GetAttackedPos();
            }
            return targetAttackedPos;
        }
        Vector3 targetAttackedPos = Vector3.zero;
        /// <summary>
        /// 播放特效
        /// </summary>
        public void PlayFX(PrefabType prefabType, string fxName, Vector3 pos, Transform prt = null, Action<FX> playEndAction = null)
        {
            if (prt == null)
            {
                prt = _body.SpineRoot;
            }
            PlayFX(prefabType, fxName, pos, prt, playEndAction, null, null);
        }

        /// <summary>
        /// async void: the caller continues before the prefab has loaded and cannot await the
        /// result. With no parent the effect goes under the terrain at a world position, otherwise
        /// at a local one; a render height component is added only for parentless effects, and a
        /// positive Delay overrides the prefab's world-time lifetime.
        /// </summary>
        public async void PlayFXRota(PrefabType prefabType, string fxName,
            Vector3 pos, Vector3 Rota, float Delay = 0f, Transform prt = null, BattleRenderHeight renderHeight = null)
        {
            var pfb = await _world.Part<DataManager>().GetPrefab(prefabType, fxName);
            if (pfb == null)
            {
                Debug.LogError($"[PlayFX]预制体加载失败.prefabType:{prefabType},fxName:{fxName}");
                return;
            }

            var prefab = GameObject.Instantiate(pfb, prt == null ? _world.Terrain.transform : prt);
            var dayNight = prefab.GetComponent<BulletDayNight>();
            if (dayNight != null)
            {
                dayNight.Init();
            }

            var trrHeight = prefab.GetComponent<BattleRenderHeight>();
            if (prt == null && trrHeight == null && renderHeight != null)
            {
                trrHeight = prefab.AddComponent<BattleRenderHeight>();
                trrHeight.RenderType = renderHeight.RenderType;
                trrHeight.SetOrder(renderHeight.GetOrder());
            }
            else if (trrHeight != null && renderHeight != null)
            {
                trrHeight.SetOrder(renderHeight.GetOrder());
            }

            if (prt == null)
            {
                prefab.transform.position = pos;
            }
            else
            {
                prefab.transform.localPosition = pos;
            }

            if (Delay > 0)
            {
                var destroyByWorldTime = prefab.GetComponent<DestroyByWorldTime>();
                if (destroyByWorldTime != null)
                {
                    destroyByWorldTime.Delay = Delay;
                }
            }

            var ausc = prefab.GetComponent<AudioSource>();
            if (ausc != null)
            {
                // Effect audio plays at the player's saved sound volume.
                ausc.volume = GameRecordDatas.RecordDatas.SoundVolume;
            }

            prefab.transform.localEulerAngles = Rota;
            prefab.SetActive(true);
        }

        /// <summary>
        /// async void like PlayFXRota, so callbacks are the only way to act on the spawned effect.
        /// If the prefab carries an FX component, its end callback forwards that FX to
        /// playEndAction and createAction runs right after activation; without an FX neither
        /// callback fires.
        /// </summary>
        public async void PlayFX(PrefabType prefabType, string fxName, Vector3 pos, Transform prt = null,
            Action<FX> playEndAction = null, Action<FX> createAction = null, BattleRenderHeight renderHeight = null)
        {
            var pfb = await _world.Part<DataManager>().GetPrefab(prefabType, fxName);
            if (pfb == null)
            {
                Debug.LogError($"[PlayFX]预制体加载失败.prefabType:{prefabType},fxName:{fxName}");
                return;
            }
            var prefab = GameObject.Instantiate(pfb, prt == null ? _world.Terrain.transform : prt);
            var dayNight = prefab.GetComponent<BulletDayNight>();
            if (dayNight != null)
            {
                dayNight.Init();
            }

            var trrHeight = prefab.GetComponent<BattleRenderHeight>();
            if (prt == null && trrHeight == null && renderHeight != null)
            {
                trrHeight = prefab.AddComponent<BattleRenderHeight>();
                trrHeight.RenderType = renderHeight.RenderType;
                trrHeight.SetOrder(renderHeight.GetOrder());
            }
            else if (trrHeight != null && renderHeight != null)
            {
                trrHeight.SetOrder(renderHeight.GetOrder());
            }
            if (prt == null)
            {
                prefab.transform.position = pos;
            }
            else
            {
                prefab.transform.localPosition = pos;
            }

            var fx = prefab.GetComponent<FX>();
            prefab.SetActive(true);
            if (fx != null)
            {
                fx.PlayEndAction = new Action(() =>
                {
                    playEndAction?.Invoke(fx);
                });
                createAction?.Invoke(fx);
            }
        }

        /// <summary>
        /// Applies every buff id of the skill config to the given soldier, or to Target when none
        /// is given, with this body and skill ID as source; with neither it only logs.
        /// </summary>
        public void AddBuffFromSoldier(SoldierBase t = null)
        {
            if (this.SkillConfig == null)
                return;
            if (t == null)
            {
                t = Target;
            }
            if (t == null)
            {
                Debug.Log("[Buff]附加Buff的目标为空");
                return;
            }
            foreach (var buffId in this.SkillConfig.BuffId)
            {
                t.buffManager.AddFromSoldier(_body, ID, buffId);
            }
        }

        /// <summary>
        /// Same buff loop, but the source recorded is the body's tower, which may be null.
        /// </summary>
        public void AddBuffFromTower(SoldierBase t = null)
        {
            if (this.SkillConfig == null)
                return;
            if (t == null)
            {
                t = Target;
            }
            foreach (var buffId in this.SkillConfig.BuffId)
            {
                t.buffManager.AddFromTower(_body?.TowerBase, ID, buffId);
            }
        }

        /// <summary>
        /// World position of the body's "Resurrection" bone; when the animation lacks that bone an
        /// error is logged and this object's position is used.
        /// </summary>
        public Vector3 ResurrectionPos
        {
            get
            {
                bool boneResult = false;
                var pos = _body.SpineController.GetBoneWorldPos("Resurrection", ref boneResult);
                if (boneResult)
                {
                    return pos;
                }
                Debug.LogError($"{_body.Config.Name}动画没有出怪骨骼点[Resurrection]");
                return transform.position;
            }
        }

        /// <summary>
        /// Values recorded by PredictRangeSoldiers take priority. Otherwise straight shots aim at
        /// the target's current attacked position, parabolic shots get a predicted end point with
        /// its flight time and gravity, and any other ballistic type leaves PredictPos as it was.
        /// The start position is set in every case.
        /// </summary>
        public void Predict(BulletAttackData atkData)
        {
            if (BulletPredict != null)
            {
                atkData.PredictPos = BulletPredict.pos;
                atkData.MoveTime = BulletPredict.moveTime;
                atkData.Gravity = BulletPredict.gravity;

            }
            else
            {
                switch (atkData.BallisticType)
                {
                    case BallisticType.Beline:// 直线
                        atkData.PredictPos = atkData.GetTargetAttackedPos();
                        break;
                    case BallisticType.Parabola://抛物线
                        float moveTime = 0f;
                        float gravity;
                        atkData.PredictPos = GetEndPos(atkData.Target, ref moveTime, out gravity);
                        atkData.MoveTime = moveTime;
                        atkData.Gravity = gravity;
                        break;
                }

            }
            atkData.StartPos = StartPos(atkData);
        }

        /// <summary>
        /// A bullet with a parent transform starts at Vector3.zero; a target-point shot starts on
        /// the target; otherwise the living origin's arrow start is used, or zero when the origin
        /// is gone.
        /// </summary>
        public virtual Vector3 StartPos(BulletAttackData atkData)
        {
            var b = atkData.Bullet;
            var pos = Vector3.zero;
            if (b.prtTransform == null)
            {
                if (atkData.BallisticType == BallisticType.TargetPoint)
                {
                    pos = atkData.GetTargetAttackedPos();
                }
                else if (atkData.Origin != null && !atkData.Origin.IsDeath)
                {
                    pos = atkData.Origin.GetArrowStartPos();
                }
            }
            return pos;
        }

        /// <summary>
        /// Three-argument calls bind to the three-parameter overload below, since C# prefers the
        /// candidate that needs no defaults. The distance-to-range ratio picks flight time and
        /// gravity between the config's x and y values, clamped by Mathf.Lerp; with BullentTime
        /// (0.5, 1.5), range 10 and distance 5 the flight time is 1.0. Negating both ends and the
        /// result gives the same value as Lerp(x, y, k).
        /// </summary>
        public virtual Vector3 GetEndPos(SoldierBase tar, ref float moveTime, out float gravity, float animaTime = 0f)
        {
            if (_body == null || _body.IsDeath || tar == null || tar.IsDeath)
            {
                moveTime = 0;
                gravity = 0;
                return Vector3.zero;
            }
            var kdis = (_body.GetArrowStartPos() - tar.GetAttackedPos()).magnitude / _body.FarAttackRange;
            moveTime = Mathf.Lerp(skillConfig.BullentTime.x, skillConfig.BullentTime.y, kdis);
            gravity = -Mathf.Lerp(-skillConfig.Gravity.x, -skillConfig.Gravity.y, kdis);

            // Animation time is added so the target is predicted for the moment the bullet lands,
            // not the moment it leaves.
            moveTime = moveTime + animaTime;

            if (!tar.moveComponent.IsMoveing)
            {
                return tar.GetAttackedPos();
            }
            if (tar.TerrainPath == null || tar.TerrainPath.Count == 0)
            {
                return tar.GetAttackedPos();
            }

            return SoldierBase.GetPredictPos(
                 moveTime, tar.MoveVelocity, tar.LocalPos, tar.PathLineIndex, tar.TerrainPath, tar.MoveEndOffset);
        }

        /// <summary>
        /// Position the target will reach after moveTime along its path, or its current world
        /// position when it is not moving or has no path.
        /// </summary>
        public Vector3 GetPredictPos(float moveTime, SoldierBase tar)
        {
            if (!tar.moveComponent.IsMoveing)
            {
                return tar.transform.position;
            }

            if (tar.TerrainPath == null || tar.TerrainPath.Count == 0)
            {
                return tar.transform.position;
            }

            return SoldierBase.GetPredictPos(
                moveTime, tar.MoveVelocity, tar.LocalPos, tar.PathLineIndex, tar.TerrainPath, tar.MoveEndOffset);
        }

        /// <summary>
        /// With no target, distance is measured to LastAttackPos. A null or dead target, or a dead
        /// body, writes LastAttackPos into _attackData and returns it. A moving target on a path is
        /// predicted along it, and the attacked local offset is added so the aim is the hit point
        /// rather than the feet.
        /// </summary>
        public virtual Vector3 GetEndPos(SoldierBase tar, ref float moveTime, out float gravity)
        {
            float kdis;
            if (tar == null)
            {
                var pos = LastAttackPos;
                kdis = (_body.GetArrowStartPos() - LastAttackPos).magnitude;
            }
            else
            {
                kdis = (_body.GetArrowStartPos() - tar.GetAttackedPos()).magnitude;
            }
            var kdis2 = kdis / _body.FarAttackRange;
            moveTime = Mathf.Lerp(skillConfig.BullentTime.x, skillConfig.BullentTime.y, kdis2);
            gravity = -Mathf.Lerp(-skillConfig.Gravity.x, -skillConfig.Gravity.y, kdis2);

            if (_body == null || _body.IsDeath || tar == null || tar.IsDeath)
            {
                _attackData.PredictPos = LastAttackPos;
                return _attackData.PredictPos;
            }

            if (!tar.moveComponent.IsMoveing)
            {
                return tar.GetAttackedPos();
            }
            if (tar.TerrainPath == null || tar.TerrainPath.Count == 0)
            {
                return tar.GetAttackedPos();
            }
            return SoldierBase.GetPredictPos(
                moveTime, tar.MoveVelocity, tar.LocalPos, tar.PathLineIndex, tar.TerrainPath, tar.MoveEndOffset) + tar.GetAttackedLocalPos();
        }

        /// <summary>
        /// Same calculation as the three-argument GetEndPos, except that the predicted path
        /// position is returned without the attacked local offset; PredictRangeSoldiers calls it
        /// for its flight time and gravity outputs.
        /// </summary>
        public virtual Vector3 GetMoveEndPos(SoldierBase tar, ref float moveTime, out float gravity)
        {
            float kdis;
            if (tar == null)
            {
                var pos = LastAttackPos;
                kdis = (_body.GetArrowStartPos() - LastAttackPos).magnitude;
            }
            else
            {
                kdis = (_body.GetArrowStartPos() - tar.GetAttackedPos()).magnitude;
            }
            var kdis2 = kdis / _body.FarAttackRange;
            moveTime = Mathf.Lerp(skillConfig.BullentTime.x, skillConfig.BullentTime.y, kdis2);
            gravity = -Mathf.Lerp(-skillConfig.Gravity.x, -skillConfig.Gravity.y, kdis2);

            if (_body == null || _body.IsDeath || tar == null || tar.IsDeath)
            {
                _attackData.PredictPos = LastAttackPos;
                return _attackData.PredictPos;
            }

            if (!tar.moveComponent.IsMoveing)
            {
                return tar.GetAttackedPos();
            }

            if (tar.TerrainPath == null || tar.TerrainPath.Count == 0)
            {
                return tar.GetAttackedPos();
            }

            return SoldierBase.GetPredictPos(
                moveTime, tar.MoveVelocity, tar.LocalPos, tar.PathLineIndex, tar.TerrainPath, tar.MoveEndOffset);
        }
    }
}
