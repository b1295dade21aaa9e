/*
 * Drives an archer tower's skill use once building finishes. Each skill ID in the top soldier's
 * config gets a TowerSoldierSkill that owns an alert child on the tower, and every top soldier's
 * SkillComp for that skill shares this one alert. Update is subscribed to the global update event
 * for the object's lifetime; it takes the first usable skill from CurrentSkill and has one top
 * soldier cast it. Level-up operations add or refresh a skill the same way and resize its alert.
 * soldierIndex carries the last caster between frames, and _maxAlertCount, written by
 * CurrentSkill, decides when that choice is dropped.
 */
using EVLARO.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using Worlds.Battle.Soldier;

namespace Worlds.Battle
{
    public class ArcherTowerBehaviour : GeneralTowerBehaviour
    {
        /// <summary>
        /// Index into TopSoldiers of the last caster. -1 means none, which makes getSoldier pick
        /// the soldier nearest the next enemy instead of rotating.
        /// </summary>
        int soldierIndex = -1;
        /// <summary>
        /// Kept sorted by descending Config.Order, so the Find in CurrentSkill prefers higher-order
        /// skills.
        /// </summary>
        List<TowerSoldierSkill> _skills = new List<TowerSoldierSkill>();
        SoldierConfig _soldierConfig;

        /// <summary>
        /// Written by CurrentSkill. It is 0 when no checked skill saw an enemy, -1 when a no-enemy
        /// skill was reached, and otherwise the largest alert target count seen.
        /// </summary>
        int _maxAlertCount;

        public ArcherTowerBehaviour(TowerBase towerBase, BattleWorld world) : base(towerBase, world)
        {
            // Stays subscribed until Dispose, so Update runs every frame even before BuildingOver
            // has filled _skills.
            MonoSingleton<GlobalAppEventSystem>.I.UpdateListener += Update;
        }

        public override void Dispose()
        {
            // Unsubscribing first means no Update runs against the skills and alerts being removed
            // below.
            MonoSingleton<GlobalAppEventSystem>.I.UpdateListener -= Update;

            cleanSkills();

            base.Dispose();

            _soldierConfig = null;
        }

        /// <summary>
        /// This method is async void, so base.BuildingOver runs only after the alert prefab has
        /// loaded, and the caller does not wait for it. Config and skills come from TopSoldiers[0],
        /// so at least one top soldier is required.
        /// </summary>
        async public override void BuildingOver()
        {
            _soldierConfig = _towerbase.TopSoldiers[0].Config;
            GameObject prefab = await _world.Part<DataManager>().GetPrefab(PrefabType.SoldierAlert);

            foreach (SkillNames skillId in _soldierConfig.Skill_IDs)
            {
                SkillComp skillComp = _towerbase.TopSoldiers[0].skillManager.Get(skillId);
                SkillData config = skillComp.data;

                // An existing entry is reused, so running this again for the same skill updates
                // that entry instead of adding a second alert.
                TowerSoldierSkill skill = _skills.Find(s => s.SkillID == skillId);
                if (skill == null)
                {
                    skill = new TowerSoldierSkill();
                    skill.Alert = GameObject.Instantiate(prefab, _towerbase.transform).GetComponent<AlertComponent>();
                    // The name Alert_<skill> is how cleanSkills finds this child again.
                    skill.Alert.name = getSkillAlertName(skillId);
                    skill.Alert.transform.localPosition = Vector3.zero;
                    _skills.Add(skill);
                }
                // Every top soldier's SkillComp for this skill points at the same shared alert.
                foreach (var sb in _towerbase.TopSoldiers)
                {
                    sb.skillManager.Get(skillId).alertComponent = skill.Alert;
                }

                skill._world = _world;
                skill.skillComp = skillComp;
                skill.Config = config;
                skill.SkillID = skillId;
                skill.Alert.AlertFactions = config.Factions.ToArray();
                skill.Alert.AlertMovingTypes = config.MovingTypes.ToArray();
                skill.Alert.Enable();

                // Here every skill's alert range is the first top soldier's far attack range.
                // OnBuildOperate later gives skills other than Archer1Attack their configured
                // range.
                skill.Alert.Range = _towerbase.TopSoldiers[0].FarAttackRange;
                skill.TriggerOnNoEnemy = config.TriggerOnNoEnemy;
                skill.Order = config.Order;
            }
            // Sorts descending by Config.Order, so orders 1, 3, 2 become 3, 2, 1.
            _skills.Sort((TowerSoldierSkill a, TowerSoldierSkill b) => b.Config.Order - a.Config.Order);

            base.BuildingOver();
        }
        /// <summary>
        /// Destroys each skill's alert child, found by its generated name, and then empties the
        /// list.
        /// </summary>
        void cleanSkills()
        {
            foreach (TowerSoldierSkill item in _skills)
            {
                GameObject.Destroy(_towerbase.transform.Find(getSkillAlertName(item.SkillID))?.gameObject);
            }
            _skills.Clear();
        }
        string getSkillAlertName(SkillNames skillId)
        {
            return "Alert_" + skillId.ToString();
        }

        /// <summary>
        /// For a level-up, Other starts with the skill name before any ':'. For example,
        /// 'Archer_FlameArrow:2' gives Archer_FlameArrow. Other operations only reach the base
        /// handler.
        /// </summary>
        public override void OnBuildOperate(BuildOperateConfig itemConfig)
        {
            base.OnBuildOperate(itemConfig);

            if (itemConfig.OperateID == BattleWorldMsgID.BuildOperate_LevelUp)
            {
                SkillNames skillId = itemConfig.Other.Split(':')[0].ToEnum<SkillNames>();
                // The strengthen level selects the SkillConfig whose Range is used below for
                // skills other than Archer1Attack.
                int level = _towerbase.GetStrengthen(skillId);
                SkillConfig sConfig = GlobalConfig.GetSkillConfig(skillId, level);

                SkillNames skillId2 = skillId;
                SkillComp skillComp = _towerbase.TopSoldiers[0].skillManager.Get(skillId2);
                SkillData data = skillComp.data;

                TowerSoldierSkill skill = _skills.Find(s => s.SkillID == skillId2);
                if (skill == null)
                {
                    skill = new TowerSoldierSkill();
                    // The prefab is fetched synchronously here with GetPrefab2, unlike the awaited
                    // GetPrefab in BuildingOver.
                    GameObject prefab = _world.Part<DataManager>().GetPrefab2(PrefabType.SoldierAlert);
                    skill.Alert = GameObject.Instantiate(prefab, _towerbase.transform).GetComponent<AlertComponent>();
                    skill.Alert.transform.localPosition = Vector3.zero;
                    skill.Alert.name = getSkillAlertName(skillId);
                    _skills.Add(skill);
                }
                foreach (var sb in _towerbase.TopSoldiers)
                {
                    sb.skillManager.Get(skillId2).alertComponent = skill.Alert;
                }

                skill._world = _world;
                skill.skillComp = skillComp;
                skill.Config = data;
                skill.SkillID = skillId2;
                skill.Alert.AlertFactions = data.Factions.ToArray();
                skill.Alert.AlertMovingTypes = data.MovingTypes.ToArray();
                skill.Alert.Enable();

                // Only Archer1Attack keeps the soldier's far attack range. Other skills take the
                // range of their current strengthen level.
                if (skill.SkillID == SkillNames.Archer1Attack)
                {
                    skill.Alert.Range = _towerbase.TopSoldiers[0].FarAttackRange;
                }
                else
                {
                    skill.Alert.Range = sConfig.Range;
                }

                skill.TriggerOnNoEnemy = data.TriggerOnNoEnemy;
                skill.Order = data.Order;
                // The list is sorted again because a new skill may have been appended.
                _skills.Sort((TowerSoldierSkill a, TowerSoldierSkill b) => b.Config.Order - a.Config.Order);

                // After that, the tower's own attack skill is set back to the far attack range.
                resetAttackRange();
            }
        }

        /// <summary>
        /// Looks up the skill named Archer&lt;TowerLevel&gt;Attack; for example, TowerLevel 3 gives
        /// Archer3Attack. Enum.Parse throws if no such enum member exists. That skill must already
        /// be in _skills, or skill is null.
        /// </summary>
        void resetAttackRange()
        {
            TowerSoldierSkill skill = _skills.Find(s => s.SkillID == (SkillNames)Enum.Parse(typeof(SkillNames), string.Format("Archer{0}Attack", TowerLevel)));
            skill.Alert.Range = _towerbase.TopSoldiers[0].FarAttackRange;
        }

        /// <summary>
        /// Each frame this does nothing while the world is paused or the tower is imprisoned.
        /// Otherwise it casts at most one skill, the one CurrentSkill picks.
        /// </summary>
        public void Update()
        {
            if (_world.GamePause)
            {
                return;
            }
            if (_towerbase.IsImprison)//被困住不攻击
            {
                return;
            }

            TowerSoldierSkill skill = CurrentSkill();
            if (skill != null)
            {
                if (skill.TriggerOnNoEnemy)
                {
                    int ememyID = -1;

                    // Random.Range with ints excludes the maximum, so this gives 0..Count-1.
                    // getSoldier then advances it by one: with Count 3 and a roll of 2, soldier 0
                    // casts.
                    soldierIndex = UnityEngine.Random.Range(0, _towerbase.TopSoldiers.Count);

                    // Enemy ID -1 is passed on to CastSkill for skills that need no target.
                    skillCast(getSoldier(ememyID), skill.SkillID, ememyID);

                    // IsCdCool measures the cooldown from LastRunAt.
                    skill.LastRunAt = _world.WorldTime;
                }
                else
                {
                    // When FindEnemy finds nothing, there is no cast and the cooldown is not
                    // restarted.
                    SoldierBase enemy = skill.skillComp.FindEnemy();
                    if (enemy != null)
                    {
                        int ememyID = enemy.SoldierIndex;
                        skill.skillComp.Target = enemy;
                        skillCast(getSoldier(ememyID), skill.SkillID, ememyID);

                        skill.LastRunAt = _world.WorldTime;
                    }
                }
            }

            List<SoldierBase> alertSoldiers = new List<SoldierBase>();
            if (skill != null && skill.Alert != null)
            {
                alertSoldiers = _world.Part<DataManager>().GetSoldiers(skill.Alert.Targets);
            }
            // When the last CurrentSkill call saw no enemy in any checked alert, the caster choice
            // is dropped, so the next targeted cast starts from the nearest soldier.
            if (_maxAlertCount == 0)
            {
                soldierIndex = -1;
            }
        }

        /// <summary>
        /// Returns the first skill, in Order sequence, that has an attack type, is active and is
        /// off cooldown. A no-enemy skill needs nothing more; any other skill also needs at least
        /// one alert target. Find stops at the first match, so _maxAlertCount covers only the
        /// skills checked up to that point. Returns null when no skill qualifies.
        /// </summary>
        public TowerSoldierSkill CurrentSkill()
        {
            _maxAlertCount = 0;
            return _skills.Find(s =>
            {
                if (s.Config.AttackType == SkillAttackType.None)
                {
                    return false;
                }
                if (!s.skillComp.IsActive())
                {
                    return false;
                }

                if (s.TriggerOnNoEnemy)
                {
                    // -1 stops Update from clearing soldierIndex once a no-enemy skill has been
                    // reached.
                    _maxAlertCount = -1;
                    return s.IsCdCool;
                }

                List<SoldierBase> alertSoldiers = new List<SoldierBase>();
                if (s != null && s.Alert != null)
                {
                    // Towers shoot walking enemies too, as the skills' own defender checks do.
                    alertSoldiers = _world.Part<DataManager>().GetSoldiers(s.Alert.Targets, false);
                }

                if (alertSoldiers.Count > _maxAlertCount)
                {
                    _maxAlertCount = alertSoldiers.Count;
                }

                // A skill that has targets but is still on cooldown is passed over for the next
                // one in order.
                return s.IsCdCool && alertSoldiers.Count > 0;
            });
        }
        void skillCast(SoldierBase soldier, SkillNames skillId, int ememyID)
        {
            soldier.CastSkill(skillId, ememyID);
        }
        /// <summary>
        /// If no caster is remembered and a real enemy is given, this picks the top soldier closest
        /// to that enemy, with ties going to the lower index. Otherwise it rotates to the next
        /// soldier. At least one top soldier is required, because the modulo divides by Count.
        /// </summary>
        SoldierBase getSoldier(int ememyID)
        {
            if (soldierIndex == -1 && ememyID != -1)
            {
                // Soldiers is indexed by the enemy's SoldierIndex, as passed from Update.
                SoldierBase enemy = _world.Part<DataManager>().Soldiers[ememyID];

                int enemySoldierIndex = 0;
                float minDistance = float.MaxValue;
                for (int index = 0; index < _towerbase.TopSoldiers.Count; index++)
                {
                    float distance = (_towerbase.TopSoldiers[index].transform.position - enemy.transform.position).magnitude;
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        enemySoldierIndex = index;
                    }
                }

                soldierIndex = enemySoldierIndex;
            }
            else
            {
                soldierIndex++;
                soldierIndex %= _towerbase.TopSoldiers.Count;
            }

            return _towerbase.TopSoldiers[soldierIndex];
        }

        /// <summary>
        /// Gives the range preview for a level-up at tower level 4. Precision shooting adds the
        /// AttackRange buff values of its next level. For example, with Price.Length 4 and level 2,
        /// level 3's config is read, and buffs of 0.5 and 1 add 1.5 to the base range. At the top
        /// level, and for flame arrow, the result is 0 rather than the base range. Every other case
        /// returns the base range unchanged.
        /// </summary>
        public override float ItemRange(BuildOperateConfig itemConfig)
        {
            float range = 0;
            if (TowerLevel == 4 && itemConfig.OperateID == BattleWorldMsgID.BuildOperate_LevelUp)
            {
                SkillNames skillId = itemConfig.Other.Split(':')[0].ToEnum<SkillNames>();
                if (skillId == SkillNames.Archer_PrecisionShooting)//精准射击
                {
                    int level = _towerbase.GetStrengthen(skillId);
                    if (level < itemConfig.Price.Length - 1)
                    {
                        SkillConfig cfg = GlobalConfig.GetSkillConfig(skillId, level + 1);

                        int[] indexes = cfg.BuffId.ToArray();
                        for (int i = 0; i < indexes.Length; i++)
                        {
                            BuffId bbf = GlobalConfig.BuffIds[indexes[i]];
                            if (bbf.Type == BuffType.AttackRange)
                            {
                                range += bbf.Value1;
                            }
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
                else if (skillId == SkillNames.Archer_FlameArrow)
                {
                    return 0;
                }
            }
            return base.ItemRange(itemConfig) + range;
        }
    }

    /// <summary>
    /// Per-skill state for the tower: the shared alert, the soldier SkillComp it belongs to, and
    /// when the skill last ran.
    /// </summary>
    public class TowerSoldierSkill
    {
        public BattleWorld _world;

        public SkillData Config { get; set; }
        public SkillComp skillComp;

        public SkillNames SkillID;

        public AlertComponent Alert;

        /// <summary>
        /// Always false for skills without AutoRun. Otherwise it is true once Cd world-time units
        /// have passed since LastRunAt. With LastRunAt 10 and Cd 2, world time 11.5 is not cool and
        /// 12 is. LastRunAt starts at 0, so a fresh skill is cool once world time reaches Cd.
        /// </summary>
        public bool IsCdCool
        {
            get
            {
                bool isCool = true;
                if (!Config.AutoRun)
                {
                    isCool = false;
                }
                else
                {
                    skillComp?.RefreshCd();
                    isCool = _world.WorldTime - LastRunAt >= skillComp.Data.Cd;
                }

                return isCool;
            }
        }
        public float LastRunAt;

        public int Order;
        public bool TriggerOnNoEnemy;
    }
}
