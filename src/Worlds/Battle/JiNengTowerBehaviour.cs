/*
 * Lets a tower cast area skills at a chosen point, with a cooldown for each skill. OnBuildOperate
 * stores the chosen operation, which MovingArea and PositionOperate_InArea then read, so it must
 * run before either of them. ItemActive compares the world clock with the last cast time kept in
 * _skillCastTimes. PositionOperate_InArea charges gold, records the cast time and starts a
 * coroutine. That coroutine spawns a lightning effect, damages the matching soldiers inside an
 * ellipse once, and removes the effect after one animation cycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Worlds.Battle
{
    public class JiNengTowerBehaviour : GeneralTowerBehaviour
    {
        public JiNengTowerBehaviour(TowerBase towerBase, BattleWorld world) : base(towerBase, world)
        {
        }

        /// <summary>
        /// 当前技能
        /// </summary>
        private BuildOperateConfig _itemConfig;

        public override TerrainType[] MovingArea
        {
            get
            {
                // Returns the terrain types listed in level 1 of the skill named by the stored
                // operation's Other field.
                return GlobalConfig.GetSkillConfig((SkillNames)_itemConfig.Other.ToInt32(), 1).ThrSkillTag;
            }
        }


        /// <summary>
        /// Holds the last cast world time for each skill id. getSkillCastTime creates entries as
        /// they are first needed, and each cast overwrites its entry.
        /// </summary>
        private Dictionary<int, float> _skillCastTimes = new Dictionary<int, float>();
        public override bool ItemActive(BuildOperateConfig itemConfig)
        {
            if (itemConfig.OperateID == BattleWorldMsgID.BuildOperate_CastSkill)
            {
                int skillId = itemConfig.Other.ToInt32();
                // A cast is usable when the base check passes and at least Cd has passed since the
                // last cast. For example, with Cd 30 and a last cast at 50, the skill becomes
                // usable from WorldTime 80.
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
                // Seeding -1000 makes a skill that was never cast ready at once: at WorldTime 0
                // with Cd 30, 0 - (-1000) = 1000, which is at least 30.
                _skillCastTimes.Add(skillId, -1000);
            }
            return _skillCastTimes[skillId];
        }
        public override void OnBuildOperate(BuildOperateConfig itemConfig)
        {
            _itemConfig = itemConfig;
            base.OnBuildOperate(itemConfig);
        }
        public override void PositionOperate_InArea(Vector3 point)
        {
            ///消耗金币
            int skillID = _itemConfig.Other.ToInt32();
            int price = GetPrice(GetStrengthen(_itemConfig), _itemConfig, _world);
            // The price is credited to the tower's own Gold tally and debited from the player's
            // gold through DataManager.
            _towerbase.Gold += price;
            _world.Part<DataManager>().GoldAddition(-price);

            // Only these two skill ids start a cooldown and a cast, and both use the same
            // lightning routine. Any other id is charged but does nothing more.
            switch (skillID)
            {
                case (int)SkillNames.FakeFireMonster2:
                    {
                        _skillCastTimes[skillID] = _world.WorldTime;

                        castSkill_1111(point);
                    }
                    break;
                case (int)SkillNames.FakeThunder2:
                    {
                        _skillCastTimes[skillID] = _world.WorldTime;

                        castSkill_1111(point);
                    }
                    break;

            }
        }

        private void castSkill_1111(Vector3 point)
        {
            // Both skills use the same fixed power (100, 100) and blast radius 80.
            CoroutineHelper.Start(onCallMeteorite(point, Vector2.one * 100, 80));
        }

        IEnumerator onCallMeteorite(Vector3 point, Vector2 power, float boomRadius)
        {
            Faction[] alearFaction = { Faction.Offensive };
            MovingType[] movingState = { MovingType.Walk, MovingType.Fly };

            var loader = Addressables.InstantiateAsync("Worlds/Battle/PlayerSkillPart/Lightning", _world.Terrain.transform);
            // Waits until the addressable instance exists, so the hit test below runs only after
            // the effect has been placed.
            yield return loader;
            var go_T = loader.Result.transform;
            go_T.position = new Vector3(point.x, point.y, 0);
            go_T.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "ThunderSky_01", true);
            float animLength = go_T.GetComponent<SkeletonGraphic>().skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation("ThunderSky_01").Duration;
            // The capsule is 2 × radius wide and 2 × radius / EllipseCollider2D.W_H tall, lying
            // horizontally to approximate an ellipse. With radius 80 it is 160 wide.
            var res = Physics2D.OverlapCapsuleAll(point, new Vector2(boomRadius * 2, boomRadius * 2 / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
            var soldiers = new List<SoldierBase>();
            foreach (var re in res)
            {
                var soldier = re.GetComponent<SoldierBase>();
                // Keeps only living soldiers of the Offensive faction whose moving type is Walk or
                // Fly.
                if (soldier != null && !soldier.IsDeath
                    && Array.Exists(alearFaction, f => f == soldier.Faction)
                    && Array.Exists(movingState, a => a == soldier.MovingType)
                    )
                {
                    soldiers.Add(soldier);
                }
            }
            // Damage is dealt once, at spawn time, to the soldiers gathered above. Soldiers that
            // enter the area later are not hit.
            AttackCompute.MeteoriteAttack(-1, SkillNames.None, power, Faction.Defender, soldiers);
            // The animation was set to loop, so the effect is destroyed after one cycle's
            // duration.
            yield return new WaitForSeconds(animLength);
            UnityEngine.Object.Destroy(go_T.gameObject);
        }
    }
}
