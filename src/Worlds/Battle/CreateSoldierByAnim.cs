/*
 * Spawns soldiers when a Spine UI animation fires named events. Awake subscribes to the animation
 * state's events, and OnDestroy unsubscribes. On each event, every ItemData whose EventName equals
 * the event's string creates one soldier at the named bone. The soldier is placed on its
 * configured path relative to the battle terrain and announced through the world messenger.
 */
using EVLARO.Core;
using Spine;
using Spine.Unity;
using UnityEngine;


namespace Worlds.Battle
{
    public class CreateSoldierByAnim : MonoBehaviour
    {
        public SkeletonGraphic SpineAnim;
        public ItemData[] Items;
        private BattleWorld _world;
        void Awake()
        {
            // Awake needs a BattleWorld to be current and SpineAnim to be assigned. createSoldier
            // later uses _world's terrain and parts.
            _world = EVLARO.Play.WorldBase.Current as BattleWorld;
            SpineAnim.AnimationState.Event += onBuildingEvent;
        }

        void OnDestroy()
        {
            SpineAnim.AnimationState.Event -= onBuildingEvent;
        }

        void onBuildingEvent(TrackEntry trackEntry, Spine.Event e)
        {
            foreach (var item in Items)
            {
                // Several items sharing an event name each spawn a soldier on the same event.
                if (e.ToString() == item.EventName)
                {
                    createSoldier(item);
                }
            }
        }

        void createSoldier(ItemData itemData)
        {
            //solider位置
            Vector3 v3 = SpineHelper.GetBonePoint(SpineAnim.Skeleton, itemData.CreatePoint) + SpineAnim.transform.position - _world.Terrain.transform.position;
            SoldierConfig soldierConfig = GlobalConfig.SoldierConfigs[itemData.SoldierType];
            //创建兵
            SoldierBase soldier = SoldierBase.Create(_world.Terrain.transform);
            // PathId indexes the builder's path list and also gives the road ID, so it must be a
            // valid path index.
            soldier.TerrainPath = _world.Part<SoldierBuilderManager>().Paths[itemData.PathId];
            soldier.PathID = itemData.PathId;
            soldier.RoadID = _world.Part<SoldierBuilderManager>().GetRoadID(itemData.PathId);
            soldier.LocalPos = v3;
            soldier.ResetConfig(soldierConfig, true);
            // Other parts learn of the soldier through this broadcast, sent after its config and
            // position are set.
            _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, soldier);
        }

        [System.Serializable]
        public struct ItemData
        {
            public string EventName;
            public string CreatePoint;
            public string SoldierType;
            public int PathId;
        }
    } 
}
