/*
 * Caster tower behaviour whose summoned soldiers are spawned on request at a given point instead
 * of from the tower's own timer. OnBuildOperate reacts to a Caster_Summon level-up: it rebuilds
 * the slot arrays for the new call count, pads BottomSoldiers, resets offsets and alert settings,
 * and refreshes existing soldiers. Callers check CanCreateSoldier and then call CreateSoldiers
 * with a point. A Soldier_Death handler empties the dead soldier's slot and sets its respawn time.
 * isCanUseLightningSpell is a one-shot flag that CanStartLightningSpell consumes.
 */
using EVLARO.Core;
using EVLARO.Play;
using System.Collections.Generic;
using UnityEngine;
namespace Worlds.Battle
{
    public class CasterTower4Behaviour : GeneralTowerBehaviour
    {
        //兵种种类
        public string[] BottomSoldierTypes;//士兵配置类型表
		public Vector3[] BottomSoldierMoveEndOffsetPos { get; private set; }//士兵的组内偏移的坐标表
        public float[] RelifeTimes { get; private set; }//士兵死亡重生时间
        public float RebirthsTime { get; private set; }//重生时间

        private bool SoldierCreating;//是否正在创建

        public bool isCanUseLightningSpell;

        public CasterTower4Behaviour(TowerBase towerBase, BattleWorld world) : base(towerBase, world)
        {
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Death, onSoldierDeath);
        }
        public override void Dispose()
        {
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Death, onSoldierDeath);
        }
		#region 立起

		/// <summary>是否可以产生士兵</summary>
		/// <returns></returns>
		public bool CanCreateSoldier() 
        {
            // True as soon as any empty slot has reached its respawn time; RelifeTimes is created
            // only by the summon level-up, so it must exist before BottomSoldiers holds any slots.
            if (!SoldierCreating)
            {
                var soldiers = _towerbase.BottomSoldiers;
                for (int i = 0, iCount = soldiers.Count; i < iCount; i++)
                {
                    if (_towerbase.BottomSoldiers[i] == null && _world.WorldTime >= RelifeTimes[i])
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public void CreateSoldiers(Vector3 cretatePoint) //产生一组
        {
			var soldiers = _towerbase.BottomSoldiers;
			for (int i = 0; i < soldiers.Count; i++)
            {
				if (soldiers[i] == null && _world.WorldTime >= RelifeTimes[i])
				{
					// Only ready empty slots are filled; all of them appear at the same
					// cretatePoint.
					createSoldier(cretatePoint, soldiers, i, true, false);
				}
			}
        }
		public override void OnBuildOperate(BuildOperateConfig itemConfig)
		{
			// Read before base applies the operation, so it can be compared with the level
			// afterwards.
			int oldSkillLevel = _towerbase.GetStrengthen(SkillNames.Caster_Summon);//技能等级
			base.OnBuildOperate(itemConfig);

			int newSkillLevel = 0;

			SkillNames skillName = SkillNames.None;
			if (itemConfig.OperateID == BattleWorldMsgID.BuildOperate_LevelUp)
			{
				// The part of Other before the first colon names the skill being raised.
				skillName = itemConfig.Other.Split(':')[0].ToEnum<SkillNames>();
				if (skillName == SkillNames.Caster_Summon)
				{
					int priceLength = itemConfig.Price.Length - 1;
					newSkillLevel = _towerbase.GetStrengthen(skillName);//技能等级

					// A level already at the last price index skips the resize: with 4 prices, a
					// previous level of 3 returns here.
					if (oldSkillLevel == priceLength)//原来等级满级
					{
						return;
					}
					//召唤兵配置
					CallConfig callConfig = GlobalConfig.GetSkillConfig(SkillNames.Caster_Summon, newSkillLevel).GetCallConfig(0);
					// The arrays are rebuilt, so earlier respawn times are discarded, and
					// changeBottomSoldiers then makes every empty slot ready at once.
					BottomSoldierMoveEndOffsetPos = new Vector3[callConfig.CallNum];//士兵的组内偏移的坐标表
					RelifeTimes = new float[callConfig.CallNum];//士兵死亡重生时间
					BottomSoldierTypes = new string[callConfig.CallNum];//士兵配置数据	
					for (int i = 0; i < callConfig.CallNum; i++)
					{
						BottomSoldierTypes[i] = callConfig.Call;
						// Pads only up to CallNum; a list that is already longer is never
						// shortened.
						if (_towerbase.BottomSoldiers.Count < callConfig.CallNum)
							_towerbase.BottomSoldiers.Add(null);
					}
					RebirthsTime = callConfig.CallInterval;
					ResetSoldierMoveEndOffset();
					_towerbase.GroupAlear.Group = _towerbase.BottomSoldiers;
					var soldierConfig = GlobalConfig.SoldierConfigs[callConfig.Call];
					_towerbase.GroupAlear.ResetConfig(soldierConfig.AlertFactions, soldierConfig.AlertMovingState, _towerbase.Config.GroupAlearRange);
					changeBottomSoldiers();
				}
			}
		}

		private void changeBottomSoldiers()
		{
			var soldiers = _towerbase.BottomSoldiers;
			for (int i = 0; i < soldiers.Count; i++)
			{
				if (soldiers[i] == null)
				{
					// Empty slots become ready immediately, with no per-slot stagger.
					RelifeTimes[i] = _world.WorldTime;
				}
				else
				{
					var soldierConfig = GlobalConfig.SoldierConfigs[BottomSoldierTypes[i]];
					soldiers[i].ResetConfig(soldierConfig, true);
					_world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Change, soldiers[i]);
				}
			}
		}

		private void createSoldier(Vector3 createPoint, List<SoldierBase> list, int index, bool AutoSkillLogicRun = true, bool AutoAlert = true)
        {
            Transform trans = _towerbase.transform;
            GroupAlearComp graphicAlert = _towerbase.GroupAlear;
            string soldierType = BottomSoldierTypes[index];
            SoldierConfig config = GlobalConfig.SoldierConfigs[soldierType];
			SoldierBase soldierBase = SoldierBase.Create(trans.parent);
			list[index] = soldierBase;
            soldierBase.TerrainPath = new List<Vector3>() { Vector3.one * 1e6f };
            soldierBase.LocalPos = createPoint;
            soldierBase.AnimState = SoldierAnimState.Idle;
            soldierBase.Rotate = SpineAnimUtil.V2R(Vector3.down);
            soldierBase.MoveEndOffset = BottomSoldierMoveEndOffsetPos[index];
            soldierBase.TowerBase = _towerbase;
            soldierBase.AutoSkillLogicRun = AutoSkillLogicRun;
            soldierBase.AutoAlert = AutoAlert;
            soldierBase.ResetConfig(config, true);
            Vector3 pos = trans.localPosition + graphicAlert.transform.localPosition;
            // Soldier_Create is broadcast before the forced move, and moveComponent is used
            // without a null check here.
            _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, soldierBase);
            soldierBase.moveComponent.ForciblyMoveOffset(pos);
        }

		/// <summary>重置士兵组内偏移的距离</summary>
		public void ResetSoldierMoveEndOffset()
        {
            int len = BottomSoldierMoveEndOffsetPos.Length;
            for (int i = 0; i < len; i++)
            {
                // Reuses the barracks offsets, so only groups of 2 or 3 get non-zero offsets.
                BottomSoldierMoveEndOffsetPos[i] = BarracksTowerBehaviour.GetMoveEndOffset(len, i);
                //如果已存在士兵 修改偏移量
                if(i < _towerbase.BottomSoldiers.Count)
                    if (_towerbase.BottomSoldiers[i] != null)
                        _towerbase.BottomSoldiers[i].MoveEndOffset = BottomSoldierMoveEndOffsetPos[i];
            }
        }
		#endregion

		protected virtual void onSoldierDeath(object obj)
		{
			SoldierBase soldierBase = obj as SoldierBase;
			var index = _towerbase.BottomSoldiers.IndexOf(soldierBase);
			//如果不在兵营死亡
			if (index != -1)
			{
				var deathInfoComp = soldierBase.GetComponent<SoldierDeathInfoComp>();
				//在建造台 卖掉兵营
				if (deathInfoComp.Type == DeathType.TowerSell
				   || deathInfoComp.Type == DeathType.TimeEnd)
				{
					return;
				}
				// A death at 10 s with CallInterval 6 makes the slot ready again at 16 s.
				RelifeTimes[index] = _world.WorldTime + RebirthsTime;
				_towerbase.BottomSoldiers[index] = null;
			}
		}

		public bool CanStartLightningSpell()
        {
            // Returns true at most once per time the flag is set: it is cleared on read, so the
            // next call returns false until the flag is set again.
            bool isultimateSkill = false;
            if (isCanUseLightningSpell)
            {
                isultimateSkill = this.isCanUseLightningSpell;
                isCanUseLightningSpell = false;
            }
            return isultimateSkill;
        }
    }
}
