/*
 * Flower tower behaviour that loops Anim02 once built and turns cast-skill operations into buffs
 * for the defending side. A cast-skill operation hides the panel, charges the operation's price
 * and, for Flower_Seed or Flower_Sap, buffs every living soldier whose faction is not Offensive
 * and who is not on a tower. The rain effect then stays on screen for the buff's keep time. Every
 * build operation also plays Anim01 and adds 20 to the current record's easter-egg score.
 */
using EVLARO.Play;
using Spine.Unity;
using System.Threading.Tasks;
using UnityEngine;
using EVLARO.Core;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class FlowerGirlsTowerBehaviour : GeneralTowerBehaviour
    {
        public FlowerGirlsTowerBehaviour(TowerBase towerBase, BattleWorld world) : base(towerBase, world)
        {
        }

        public override void Building()
        {
            TowerConfig config = _towerbase.Config;
            _towerbase.LoadTowerSpine(() =>
            {
                SkeletonGraphic spineGraphic = _towerbase.MainSpine;
                spineGraphic.Initialize(true);
                spineGraphic.AnimationState.SetAnimation(0, "Anim02", true);
            });
        }

        public override bool ItemActive(BuildOperateConfig itemConfig)
        {
            return base.ItemActive(itemConfig);
        }
        public override void OnBuildOperate(BuildOperateConfig itemConfig)
        {
            TowerType type = itemConfig.Target_TowerType;
            int level = itemConfig.Target_ToweLevel;
            TowerConfig config = _world.Part<TowerManage>()[type, level];

            // The price is worked out for every operation but deducted only in the cast-skill
            // branch.
            int price = GetPrice(GetStrengthen(itemConfig), itemConfig, _world);
            if (itemConfig.OperateID == BattleWorldMsgID.BuildOperate_CastSkill)
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_HidePanel, null);
                _world.Part<DataManager>().GoldAddition(-price);

                // Other holds the numeric skill id; ids other than Flower_Seed and Flower_Sap cast
                // nothing but have already cost gold.
                int skillID = itemConfig.Other.ToInt32();
                    switch (skillID)
                    {
                        case (int)SkillNames.Flower_Seed:
                        case (int)SkillNames.Flower_Sap:
                            {
                                castSkill(skillID);
                                break;
                            }
                    }

                
            }
            // Plays for every build operation, not only casts.
            _towerbase.MainSpine.AnimationState.SetAnimation(0, "Anim01", false);

            BattleWorld currentWorld = BattleWorld.Current as BattleWorld;

            // Runs for every operation; BattleWorld.Current must be a BattleWorld, or the cast
            // gives null and indexing throws.
            Worlds.GameMap.GameRecordDatas.RecordDatas.Records[currentWorld.RecordDataIndex].ScoreRecord.EasterEggAdd(20);

        }

        private async void castSkill(int skill)
        {
            // Level 1 config is always used, whatever the tower's strengthening.
            SkillConfig skillConfig = GlobalConfig.GetSkillConfig((SkillNames)skill, 1);
            float buffTime = 0;
            foreach (var item in _world.Part<DataManager>().Soldiers)
            {
                if (item.Value.Config.Faction != Faction.Offensive&&!item.Value.IsDeath && !item.Value.IsOnTower)
                {
                    foreach (var item1 in skillConfig.BuffId)
                    {
                        var buff=item.Value.buffManager.AddFromTower(_towerbase, (SkillNames)skill, item1);
                        // Keeps the KeepTime of the last buff added; a KeepTime of 5 becomes a
                        // 5000 ms delay below.
                        buffTime = buff.BuffId.KeepTime;
                    }

                }

            }

            _towerbase.raycastTarget = false;
            // As an async void method, exceptions after this await are not seen by OnBuildOperate;
            // the effect lives under the terrain until the delay ends.
            var effect= await Addressables.InstantiateAsync("Weather/Prefab/Flower_Rain.prefab", _world.Terrain.transform).Task;
            await Task.Delay((int)(buffTime*1000));
            GameObject.Destroy(effect);
        }
    }
}
