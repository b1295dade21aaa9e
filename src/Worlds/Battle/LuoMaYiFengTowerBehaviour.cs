/*
 * Drives a tower whose cast operation charges gold and creates a buff ring around the tower, with
 * a cooldown for each skill. OnBuildOperate stores the operation, which MovingArea reads later. It
 * also keeps the last skill cast in _castSkill and its time in _skillCastTimes, and ItemActive
 * reads both to decide whether a cast is ready. Building loads the tower's Spine model and shows
 * its Normal animation once the model is ready. Dispose releases any entries in _activeSkills
 * before the base cleanup.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using Random = System.Random;
using EVLARO.Core;

namespace Worlds.Battle
{
    public class LuoMaYiFengTowerBehaviour : GeneralTowerBehaviour
    {
        /// <summary>
        /// 当前技能
        /// </summary>
        private BuildOperateConfig _itemConfig;

        public override TerrainType[] MovingArea
        {
            get
            {
                // Reads _itemConfig, so OnBuildOperate must have stored it first.
                return GlobalConfig.GetSkillConfig((SkillNames)_itemConfig.Other.ToInt32(), 1).ThrSkillTag;
            }
        }

        /// <summary>
        /// The last skill cast through OnBuildOperate. Once it holds something other than None,
        /// every cooldown check uses this skill.
        /// </summary>
        private SkillNames _castSkill;
        private Dictionary<int, float> _skillCastTimes = new Dictionary<int, float>();
        private List<IActiveSkill> _activeSkills = new List<IActiveSkill>();
        public LuoMaYiFengTowerBehaviour(TowerBase towerBase, BattleWorld world) : base(towerBase, world)
        {
        }

        public override void Dispose()
        {
            foreach (var activeSkill in _activeSkills)
            {
                activeSkill.Dispose();
            }
            _activeSkills.Clear();
            base.Dispose();
        }
        public override void Building()
        {
            var towerConfig = _towerbase.Config;
            // 初始化 is passed as the callback, so it runs only after the Spine model has loaded.
            _towerbase.LoadTowerSpine(初始化);
        }
        public override bool ItemActive(BuildOperateConfig itemConfig)
        {
            if (itemConfig.OperateID == BattleWorldMsgID.BuildOperate_CastSkill)
            {
                int skillId = itemConfig.Other.ToInt32();
                // After the first cast, the cast skill's cooldown replaces that of the item being
                // checked. Every cast item therefore waits on the same timer.
                if (_castSkill != SkillNames.None)
                {
                    skillId = (int)_castSkill;
                }

                return base.ItemActive(itemConfig) && _world.WorldTime - getSkillCastTime(skillId) >= getSkillCD(skillId);
            }
            return base.ItemActive(itemConfig);
        }
        private float getSkillCD(int skillId)
        {
            var config = GlobalConfig.GetSkillConfig((SkillNames)skillId, 1);
            return config.Cd;
        }
        private float getSkillCastTime(int skillId)
        {
            if (!_skillCastTimes.ContainsKey(skillId))
            {
                // -1000 makes a skill that was never cast ready immediately, because WorldTime
                // minus -1000 exceeds any cooldown below 1000 plus WorldTime.
                _skillCastTimes.Add(skillId, -1000);
            }
            return _skillCastTimes[skillId];
        }
        public override float ItemRange(BuildOperateConfig itemConfig)
        {
            // Uses level 1 of the skill config, the same level the cooldown lookup reads.
            var config = GlobalConfig.GetSkillConfig((SkillNames)itemConfig.Other.ToInt32(), 1);

            return config.DamageRange; //传进来的是法术范围
        }
        public override void OnBuildOperate(BuildOperateConfig itemConfig)
        {
            _itemConfig = itemConfig;
            TowerType towerType = itemConfig.Target_TowerType;
            int towerLevel = itemConfig.Target_ToweLevel;
            var towerConfig = _world.Part<TowerManage>()[towerType, towerLevel];
            int price = GetPrice(GetStrengthen(itemConfig), itemConfig, _world);

            // Only the cast-skill operation does anything beyond storing _itemConfig, and
            // base.OnBuildOperate is not called here.
            switch (itemConfig.OperateID)
            {
                case BattleWorldMsgID.BuildOperate_CastSkill:
                    {
                        _world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_HidePanel, null);
                        // The price is only debited from the player's gold. The tower's own Gold
                        // is not changed here.
                        _world.Part<DataManager>().GoldAddition(-price);

                        int skillID = itemConfig.Other.ToInt32();
                        // Set before the inner switch, so any skill id, whether handled below or
                        // not, becomes the one whose cooldown ItemActive checks.
                        _castSkill = (SkillNames)skillID;
                        switch (skillID)
                        {
                            case (int)SkillNames.Wind_1019:
                                {
                                    // Only Wind_1019 and Wind_1020 record a cast time. Each ring
                                    // is built at the tower position from level 1 of the skill
                                    // config, with this tower's index.
                                    _skillCastTimes[skillID] = _world.WorldTime;


                                    //释放技能创建给兵塔累加 速度的光圈
                                    TowerBuffRing towerbuffring = new TowerBuffRing(_towerbase.transform.position, GlobalConfig.GetSkillConfig((SkillNames)skillID, 1), _world, _towerbase.TowerIndex);
                                }
                                break;
                            case (int)SkillNames.Wind_1020:
                                {
                                    _skillCastTimes[skillID] = _world.WorldTime;


                                    //释放技能创建给兵塔累加 攻击力的光圈
                                    TowerBuffRing2 towerbuffring = new TowerBuffRing2(_towerbase.transform.position, GlobalConfig.GetSkillConfig((SkillNames)skillID, 1), _world, _towerbase.TowerIndex);
                                }
                                break;
                        }
                    }
                    break;
            }
        }
        #region   释放技能相关
        private void 初始化()
        {
            var moduleSpine = _towerbase.MainSpine;
            moduleSpine.Initialize(true);
            // Plays Normal once, without looping.
            moduleSpine.AnimationState.SetAnimation(0, TowerAnim.Normal.ToString(), false);
        }
        #endregion
    }
}
