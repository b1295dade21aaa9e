/*
 * Builds a tower that spawns a randomly chosen set of mercenary soldiers and keeps their formation
 * offsets. Building first picks the soldier types and pads BottomSoldiers with null slots to
 * match. It then disables the tower component, computes formation offsets and fills each null slot
 * with a new soldier. This order matters because createSoldier reads both the type list and the
 * offset array by slot index. BottomSoldiers also serves as GroupAlear's group. A Soldier_Death
 * listener removes dead soldiers from it until Dispose unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using EVLARO.Core;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class MercenaryTowerBehaviour : GeneralTowerBehaviour
    {
        private List<string> _bottomSoldierTypes;
        public Vector3[] BottomSoldierMoveEndOffsetPos { get; private set; }

        public MercenaryTowerBehaviour(TowerBase towerBase, BattleWorld world) : base(towerBase, world)
        {
            _towerbase = towerBase;
            _world = world;
            // Each Soldier_Death broadcast reaches onSoldierDeath, including deaths of soldiers
            // this tower does not hold.
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Death, onSoldierDeath);
        }
        public override void Dispose()
        {
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Death, onSoldierDeath);
        }
        private void onSoldierDeath(object obj)
        {
            var soldier = obj as SoldierBase;
            var deathInfo = soldier.GetComponent<SoldierDeathInfoComp>();
            // Deaths from selling the tower or from time running out leave the list as it is.
            // Other deaths remove the soldier, which shifts later soldiers down one slot. Removing
            // a soldier that is not in the list changes nothing.
            if (deathInfo.Type == DeathType.TowerSell || deathInfo.Type == DeathType.TimeEnd) return;
            _towerbase.BottomSoldiers.Remove(soldier);
        }
        public override void Building()
        {
            var towerConfig = _towerbase.Config;
            // The alert group and BottomSoldiers are the same list, so additions and removals show
            // up in both.
            _towerbase.GroupAlear.Group = _towerbase.BottomSoldiers;
            // Alert settings come from the first type in the tower config, even when the talent
            // config supplies the soldier pool.
            var soldierConfig = GlobalConfig.SoldierConfigs[towerConfig.BottomSoldiers[0]];
            _towerbase.GroupAlear.ResetConfig(soldierConfig.AlertFactions, soldierConfig.AlertMovingState, towerConfig.GroupAlearRange);

            //取兵员配置
            var blueprint = GameMap.GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex];
            // When the talent YuanBing list is present, it replaces the tower's own soldier types
            // as the pool.
            if (_world.BattleTalentConfig.YuanBing==null)
            {
                _bottomSoldierTypes = new List<string>(towerConfig.BottomSoldiers);
            }
            else
            {
                _bottomSoldierTypes = new List<string>(_world.BattleTalentConfig.YuanBing);
            }
           
            //选择指定数量(可配)的兵随机出场
            int count = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.MercenaryCount].Int;
            var result = new List<string>();
            var line = new List<string>(_bottomSoldierTypes);
            // Draws count types without putting them back. For example, pool A, B, C, D with count
            // 3 could give C, A, D. Remove deletes only the first equal name, so a name listed
            // twice in the pool can be drawn twice.
            for (int i = 0; i < count; i++)
            {
                result.Add(line.Random());
                line.Remove(result[i]);
            }
            _bottomSoldierTypes = result;
            //额外附加一个援兵13
            if (_world.BattleTalentConfig.AddYuanBing)
            {
                // Added after the draw, so this extra soldier is not counted in MercenaryCount.
                _bottomSoldierTypes.Add("援兵十三");
            }
            //全图创建兵后重新计算站位
            BottomSoldierMoveEndOffsetPos = new Vector3[_bottomSoldierTypes.Count];
            // Pads with null up to the type count. Slots that already hold a soldier are kept, and
            // createSoldiers skips them.
            for (int i = _towerbase.BottomSoldiers.Count; i < _bottomSoldierTypes.Count; i++)
            {
                _towerbase.BottomSoldiers.Add(null);
            }
            _towerbase.enabled = false;
            // Offsets must exist before createSoldiers runs, because each new soldier copies
            // BottomSoldierMoveEndOffsetPos at its index.
            ResetSoldierMoveEndOffset();
            createSoldiers();
        }

        private void createSoldiers()
        {
            var bottomSoldiers = _towerbase.BottomSoldiers;
            for (int i = 0; i < bottomSoldiers.Count; i++)
            {
                if (bottomSoldiers[i] == null)
                {
                    // Mercenaries created here run skill logic automatically but have AutoAlert
                    // turned off.
                    createSoldier(bottomSoldiers, i, true, false);
                }
            }
        }
        private void createSoldier(List<SoldierBase> list, int index, bool AutoSkillLogicRun = true, bool AutoAlert = true)
        {
            var towerTrans = _towerbase.transform;
            var groupAlear = _towerbase.GroupAlear;
            var type = _bottomSoldierTypes[index];
            // The spawn point is the BeBorn bone offset plus the tower's world position.
            // terrainPos below is the tower's local position plus GroupAlear's local position.
            var localPos = GetBoneLocalPos(TowerBone.BeBorn.ToString()) + _towerbase.transform.position;
            var soldierConfig = GlobalConfig.SoldierConfigs[type];
            var soldier = SoldierBase.Create(towerTrans.parent);
            list[index] = soldier;
            Vector3 terrainPos = towerTrans.localPosition + groupAlear.transform.localPosition;
            soldier.TerrainPath = new List<Vector3>() { terrainPos, };
            soldier.LocalPos = localPos;
            soldier.AnimState = SoldierAnimState.Idle;
            soldier.Rotate = SpineAnimUtil.V2R(Vector3.down);
            soldier.MoveEndOffset = BottomSoldierMoveEndOffsetPos[index];
            soldier.TowerBase = _towerbase;
            soldier.AutoSkillLogicRun = AutoSkillLogicRun;
            soldier.AutoAlert = AutoAlert;
            soldier.ResetConfig(soldierConfig, true);
            _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, soldier);
            // After the create broadcast, the soldier is forced toward terrainPos, its only path
            // point, and then receives the talent buffs.
            soldier.moveComponent.ForciblyMoveOffset(terrainPos);
            addTalentBuff(soldier);
        }

        /// <summary>
        /// 每帧可能要改动的站位重算
        /// </summary>
        public void ResetSoldierMoveEndOffset()
        {
            int bottomSoldierCount = BottomSoldierMoveEndOffsetPos.Length;
            for (int i = 0; i < bottomSoldierCount; i++)
            {
                BottomSoldierMoveEndOffsetPos[i] = GetMoveEndOffset(bottomSoldierCount, i);
                // Guards the index because deaths can shrink BottomSoldiers below the offset
                // count. Slots without a soldier still get an offset for later use.
                if (i < _towerbase.BottomSoldiers.Count && _towerbase.BottomSoldiers[i] != null)
                {
                    _towerbase.BottomSoldiers[i].MoveEndOffset = BottomSoldierMoveEndOffsetPos[i];
                }
            }
        }

        /// <summary>
        /// Counts other than 2 or 3 return Vector3.zero. The config text holds one entry per index,
        /// separated by an apostrophe. Each entry gives x, y and z separated by a backslash, so an
        /// entry 1\2\0 gives (1, 2, 0).
        /// </summary>
        public static Vector3 GetMoveEndOffset(int count, int index)
        {
            var pos = Vector3.zero;
            if (count == 3)
            {
                var line = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SoldierGroupLocalPos_3].Text;
                var result = line.Split('\'');
                var result2 = result[index].Split('\\');
                pos = new Vector3(result2[0].ToFloat(), result2[1].ToFloat(), result2[2].ToFloat());
            }
            else if (count == 2)
            {
                var line = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SoldierGroupLocalPos_2].Text;
                var result = line.Split('\'');
                var result2 = result[index].Split('\\');
                pos = new Vector3(result2[0].ToFloat(), result2[1].ToFloat(), result2[2].ToFloat());
            }
            return pos;

        }
        private void addTalentBuff(SoldierBase soldierBase)
        {
            // 天赋加成 -- 援兵Buff
            foreach (var buffId in _world.BattleTalentConfig.YuanBingBuff)
            {
                // Each buff id in the talent's YuanBingBuff list is added to every soldier this
                // tower creates. An empty list adds nothing.
                soldierBase.buffManager.AddFromTalent(buffId);
            }
        }
    }
}
