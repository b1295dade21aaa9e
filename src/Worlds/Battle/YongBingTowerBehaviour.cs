/*
 * Tower behaviour that hires up to three soldiers into the tower's BottomSoldiers group. Buying
 * one spawns it at the BeBorn bone, reconfigures the tower's group alert for that soldier type and
 * lays out every member again; Building shares the group list with GroupAlear. A soldier-death
 * listener, registered in the constructor and removed in Dispose, drops dead members and re-lays
 * the group when a member's current enemy dies.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using Event = Spine.Event;
using Random = UnityEngine.Random;

namespace Worlds.Battle
{
    public class YongBingTowerBehaviour : GeneralTowerBehaviour
    {
        public YongBingTowerBehaviour(TowerBase towerBase, BattleWorld world) : base(towerBase, world)
        {
            world.Messenger.Add(BattleWorldMsgID.Soldier_Death, onSoldierDeath);
        }

        public override void Dispose()
        {
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Death, onSoldierDeath);
            base.Dispose();
        }

        public override bool ItemActive(BuildOperateConfig itemConfig)
        {
            if (itemConfig.OperateID == BattleWorldMsgID.BuildOperate_BuySoldier)
            {
                // The buy option stays available only while fewer than 3 soldiers are hired: at 3
                // it turns off even if the base allows it.
                return base.ItemActive(itemConfig)
                       && _towerbase.BottomSoldiers.Count < 3;
            }

            return base.ItemActive(itemConfig);
        }

        protected void onSoldierDeath(object obj)
        {
            SoldierBase s = obj as SoldierBase;
            // Deaths from selling the tower or from timing out leave the group alone: the seller
            // walks the group while its soldiers die.
            var deathInfo = s.GetComponent<SoldierDeathInfoComp>();
            if (deathInfo.Type == DeathType.TowerSell || deathInfo.Type == DeathType.TimeEnd) return;
            if (_towerbase.BottomSoldiers != null)
            {
                // Layout is redone once per member whose current enemy is the dead soldier, before
                // the dead one is removed; Remove is a no-op when it is not a member.
                foreach (SoldierBase yb in _towerbase.BottomSoldiers)
                {
                    if (yb.CurrentEnemy == s)
                    {
                        ResetSoldierMoveEndOffset();
                    }
                }

                _towerbase.BottomSoldiers.Remove(s);
            }
        }

        public void ResetSoldierMoveEndOffset()
        {
            List<SoldierBase> soldiers = _towerbase.BottomSoldiers;
            int count = soldiers.Count;
            // Each member gets slot i out of count, so with 3 soldiers the offsets come from (3,
            // 0), (3, 1) and (3, 2); null entries keep their slot but are skipped.
            for (int i = 0; i < count; i++)
            {
                if (soldiers[i] != null)
                {
                    soldiers[i].MoveEndOffset = BarracksTowerBehaviour.GetMoveEndOffset(count, i);
                    SyncYongBingPos(soldiers[i]);
                }
            }
        }


        public override void BuySoldier(BuildOperateConfig itemConfig)
        {
            base.BuySoldier(itemConfig);
            SoldierConfig soldierConfig = GlobalConfig.SoldierConfigs[itemConfig.Other];
            // Group alert takes the hired type's factions and moving state but the tower's own
            // range.
            _towerbase.GroupAlear.ResetConfig(soldierConfig.AlertFactions, soldierConfig.AlertMovingState, _towerbase.Config.GroupAlearRange);
            Vector3 startPos = GetBoneLocalPos("BeBorn");
            // The hired soldier starts with a zero offset and AutoAlert off;
            // ResetSoldierMoveEndOffset below replaces the offset with its slot in the group.
            createSoldier(_towerbase.BottomSoldiers, itemConfig.Other, Vector3.zero, startPos, true, false);


            OnCreateBottomSoldier();

            ResetSoldierMoveEndOffset();
        }

        private void createSoldier(List<SoldierBase> list, string soldierType, Vector3 moveEndOffset, Vector3 startLocalPos, bool AutoSkillLogicRun = true, bool AutoAlert = true)
        {
            Transform tower = _towerbase.transform;
            GroupAlearComp groupAlear = _towerbase.GroupAlear;
            SoldierConfig soldierConfig = GlobalConfig.SoldierConfigs[soldierType];

            SoldierBase soldier = SoldierBase.Create(tower.parent); //将士兵挂在TowerRoot节点
            list.Add(soldier);

            Vector3 soldierPos = tower.localPosition + groupAlear.transform.localPosition;

            soldier.TerrainPath = new List<Vector3> {Vector3.one * 1000000};
            // Starts at the tower's world position plus the BeBorn bone offset passed in.
            soldier.LocalPos = tower.position + startLocalPos;
            soldier.AnimState = SoldierAnimState.Idle;
            soldier.Rotate = SpineAnimUtil.V2R(Vector3.down);
            soldier.MoveEndOffset = moveEndOffset;
            soldier.TowerBase = _towerbase;
            soldier.AutoSkillLogicRun = AutoSkillLogicRun;
            soldier.AutoAlert = AutoAlert;
            soldier.ResetConfig(soldierConfig);

            // Then it is pushed toward the rally point, the tower's local position plus the group
            // alert's local position, and announced with Soldier_Create.
            soldier.moveComponent?.ForciblyMoveOffset(soldierPos);
            _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, soldier);
        }

        private void SyncYongBingPos(SoldierBase soldier)
        {
            Transform tower = _towerbase.transform;
            GroupAlearComp groupAlear = _towerbase.GroupAlear;
            Vector3 soldierPos = tower.localPosition + groupAlear.transform.localPosition;
            soldier.moveComponent?.ForciblyMoveOffset(soldierPos);
        }

        public override void Building()
        {
            // Assigns the same list object, so soldiers added or removed later are seen by
            // GroupAlear without reassigning.
            _towerbase.GroupAlear.Group = _towerbase.BottomSoldiers;
            _towerbase.LoadTowerSpine(() =>
            {
                _towerbase.MainSpine.Initialize(true);
            });
        }
    }
}
