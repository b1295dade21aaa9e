/*
 * Barracks tower behaviour that keeps one ground soldier per entry of the tower config's
 * bottom-soldier list and respawns them after they die. Building sizes the slot arrays, pads
 * BottomSoldiers with nulls and loads the spine. It then either finishes at once when BuildCount
 * is zero or waits for the Building animation; both paths enable spawning and refresh existing
 * soldiers. Each LogicUpdate looks for an empty slot whose respawn time has passed and plays the
 * Open animation, and its BeBorn event creates soldiers for every ready slot. A Soldier_Death
 * handler, added in the constructor and removed in Dispose, empties the slot and sets its respawn
 * time.
 */
using EVLARO.Core;
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
namespace Worlds.Battle
{
    // 兵营
    public class BarracksTowerBehaviour : GeneralTowerBehaviour
    {
        /// <summary>
        /// Spawning is blocked until one of the build paths sets this; Building resets it to false
        /// each time it runs.
        /// </summary>
        private bool _updateCreateSoldierEnabled;
        /// <summary>
        /// Set while the Open animation plays, so later ticks start no new animation until the
        /// BeBorn event clears it.
        /// </summary>
        private bool _soldierCreating;//是否正在创建

        //兵种种类
        public string[] BottomSoldierTypes;//士兵配置类型表

		public Vector3[] BottomSoldierMoveEndOffsetPos { get; private set; }//士兵的组内偏移的坐标表

        /// <summary>
        /// Indexed by slot; an empty slot may spawn once WorldTime reaches its entry.
        /// </summary>
        public float[] RelifeTimes { get; private set; }//士兵死亡重生时间
        /// <summary>
        /// Config rebirth delay plus the talent bonus; added to WorldTime when a soldier of this
        /// barracks dies.
        /// </summary>
        public float RebirthsTime { get; private set; }//重生时间
		public override float MovingRange
        {
            // The talent BarracksTowerRange bonus widens the base range.
            get { return base.MovingRange + _world.BattleTalentConfig.BarracksTowerRange; }
        }
        public BarracksTowerBehaviour(TowerBase towerBase, BattleWorld world) : base(towerBase, world)
        {
            _towerbase = towerBase;
            _world = world;
			// The handler stays registered for the behaviour's lifetime; Dispose is what removes
			// it.
			_world.Messenger.Add(BattleWorldMsgID.Soldier_Death, onSoldierDeath);
		}
        public override void Dispose()
        {
			_world.Messenger.Remove(BattleWorldMsgID.Soldier_Death, onSoldierDeath);
		}
		#region 立起
		public override void Building()
        {
            var config = _towerbase.Config;
            _towerbase.GroupAlear.Group = _towerbase.BottomSoldiers;
            SoldierConfig soldierConfig = GlobalConfig.SoldierConfigs[config.BottomSoldiers[0]];
            // Alert factions and moving states come from the first configured soldier type only;
            // config.BottomSoldiers must have at least one entry or the [0] index throws.
            _towerbase.GroupAlear.ResetConfig(soldierConfig.AlertFactions, soldierConfig.AlertMovingState, config.GroupAlearRange);
            _updateCreateSoldierEnabled = false;
            var spineGraphic = _towerbase.MainSpine;
            RebirthsTime = config.RebirthsTime;
            RebirthsTime += _world.BattleTalentConfig.BarracksTowerRebirthTime;
            BottomSoldierTypes = CollectionHelper.Copy(config.BottomSoldiers);
            BottomSoldierMoveEndOffsetPos = new Vector3[BottomSoldierTypes.Length];
            RelifeTimes = new float[BottomSoldierTypes.Length];
            // Pads with nulls so every slot index exists: with 3 types and 1 existing soldier, two
            // null slots are added. Entries beyond the type count are left in place.
            for (int i = _towerbase.BottomSoldiers.Count; i < BottomSoldierTypes.Length; i++)
            {
                _towerbase.BottomSoldiers.Add(null);
            }
            if (config.Spines != null)
            {
                _towerbase.LoadTowerSpine(() =>
                {
                    spineGraphic = _towerbase.MainSpine;
                    spineGraphic.Initialize(true);
                    if (TowerTypeHelper.LandformSkin(TowerType))
                    {
                        // Landform values start at 1 against a 0-based Landforms array, so
                        // Landform 1 picks index 0.
                        string spinepath = config.Landforms[(int)_towerbase.Landform - 1];
                        AddressablesHelper.SetSpritePath(_towerbase.BaseImage, $"ArtResources/Town/{spinepath}.png", () =>
                        {
                            _towerbase.BaseImage.SetNativeSize();
                        });
                    }
                    // BuildCount zero finishes at once with no build animation; otherwise clicks
                    // are blocked until the Building animation completes.
                    if (_towerbase.BuildCount == 0)
                    {
                        _updateCreateSoldierEnabled = true;
                        changeBottomSoldiers();
                        BuildingOver();
                    }
                    else
                    {
                        _towerbase.raycastTarget = false;
                        var trackEntry = spineGraphic.AnimationState.SetAnimation(0, TowerAnim.Building.ToString(), false);
                        trackEntry.Complete += onBuildingComplete;
                    }
                    // Normal is queued to loop after whatever is on track 0, which in the animated
                    // path is the Building clip.
                    _towerbase.MainSpine.AnimationState.AddAnimation(0, TowerAnim.Normal.ToString(), true, 0);
                });
            }
            else
            {
                // In this branch nothing in Building enables spawning, since only the spine
                // callback and onBuildingComplete set the flag.
                spineGraphic.enabled = false;
            }
            // Fills the offset for each slot and pushes it onto soldiers already present.
            ResetSoldierMoveEndOffset();//设置士兵的组内偏移的坐标表
		}

		/// <summary>立起完毕</summary>
		/// <param name="trackEntry"></param>
		private void onBuildingComplete(TrackEntry trackEntry)
        {
            // Clicks come back only while TowerManage is enabled.
            if (_world.Part<TowerManage>().Enabled)
                _towerbase.raycastTarget = true;
            // The handler removes itself so it runs once per build.
            trackEntry.Complete -= onBuildingComplete;
            _updateCreateSoldierEnabled = true;
            changeBottomSoldiers();
			MonoSingleton<AudioManagerSource>.I.PlayAsync(string.Format("VO_TowerC0{0}_01", _towerbase.Config.Level));
			BuildingOver();
        }

        private void changeBottomSoldiers()
        {
            var soldiers = _towerbase.BottomSoldiers;
            for (int i = 0; i < soldiers.Count; i++)
            {
                if (soldiers[i] == null)
                {
                    // Empty slots become ready in a stagger of 0.2 s per index: slot 0 now, slot 1
                    // at +0.2, slot 2 at +0.4. Slots not yet ready when BeBorn fires wait for a
                    // later Open cycle.
                    RelifeTimes[i] = _world.WorldTime + i * 0.2f;
                }
                else
                {
                    var soldierConfig = GlobalConfig.SoldierConfigs[BottomSoldierTypes[i]];
                    // Occupied slots are reconfigured to the slot's current type and announced
                    // through Soldier_Change.
                    soldiers[i].ResetConfig(soldierConfig, true);
                    _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Change, soldiers[i]);
                }
            }
        }
		#endregion

		protected virtual void onSoldierDeath(object obj)
        {
            SoldierBase soldierBase = obj as SoldierBase;
            // The broadcast reaches every listener, so soldiers owned by other towers give -1 and
            // are ignored.
            var index = _towerbase.BottomSoldiers.IndexOf(soldierBase);
            //如果不在兵营死亡
			if (index !=-1)
            {
				var deathInfoComp = soldierBase.GetComponent<SoldierDeathInfoComp>();
				//在建造台 卖掉兵营
				if (deathInfoComp.Type == DeathType.TowerSell
                   || deathInfoComp.Type == DeathType.TimeEnd)
                {
                    return;
                }
                // Respawn is timed from the death: a death at 10 s with RebirthsTime 8 makes the
                // slot ready at 18 s.
                RelifeTimes[index] = _world.WorldTime + RebirthsTime;
                _towerbase.BottomSoldiers[index] = null;
            }
        }

        private void updateCreateSoldier()
        {
            // While the tower is imprisoned no respawn starts, and ready slots wait.
            if (_towerbase.IsImprison)
                return;
            if (!_updateCreateSoldierEnabled || _soldierCreating)
                return;
            var soldiers = _towerbase.BottomSoldiers;
            for (int i = 0; i < soldiers.Count; i++)
            {
                if (soldiers[i] == null && _world.WorldTime >= RelifeTimes[i])
                {
                    _soldierCreating = true;
                    MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_War_09");
                    // Open, then Close, then a looping Normal are queued on track 0; soldiers
                    // appear on Open's BeBorn event, not at once.
                    var trackEntry = _towerbase.MainSpine.AnimationState.SetAnimation(0, TowerAnim.Open.ToString(), false);
                    _towerbase.MainSpine.AnimationState.AddAnimation(0, TowerAnim.Close.ToString(), false, 0);
                    _towerbase.MainSpine.AnimationState.AddAnimation(0, TowerAnim.Normal.ToString(), true, 0);
                    trackEntry.Event += onBuildingEvent;
                }
            }
        }

        private void onBuildingEvent(TrackEntry trackEntry, Spine.Event e)
        {
            // Events are matched by their string form against BeBorn; other events on the Open
            // track are ignored.
            if (e.ToString() == TowerAnimeEvent.BeBorn.ToString())
            {
                _soldierCreating = false;
                trackEntry.Event -= onBuildingEvent;
                // createSoldiers checks readiness again, so every slot ready at this moment spawns
                // in one group.
                createSoldiers();
            }
        }

        private void createSoldiers()
        {
            var soldiers = _towerbase.BottomSoldiers;
            for (int i = 0; i < soldiers.Count; i++)
            {
                if (soldiers[i] == null && _world.WorldTime >= RelifeTimes[i])
                {
                    // Spawned with skill logic running and AutoAlert false.
                    createSoldier(soldiers, i, true, false);
                }
            }
        }

        private void createSoldier(List<SoldierBase> list, int index, bool AutoSkillLogicRun = true, bool AutoAlert = true)
        {
            Transform trans = _towerbase.transform;
			GroupAlearComp graphicAlert = _towerbase.GroupAlear;
			string soldierType = BottomSoldierTypes[index];
            // The spawn point is the BeBorn bone position plus the spine transform's world
            // position.
            Vector3 localPos = GetBoneLocalPos(TowerBone.BeBorn.ToString()) + _towerbase.MainSpine.transform.position;
            SoldierConfig config = GlobalConfig.SoldierConfigs[soldierType];
            SoldierBase soldierBase = SoldierBase.Create(trans.parent);
            // The slot is filled before configuration, so the list already holds the soldier when
            // Soldier_Create is broadcast.
            list[index] = soldierBase;
            soldierBase.TerrainPath = new List<Vector3>() { Vector3.one * 1e6f };
            soldierBase.LocalPos = localPos;
            soldierBase.AnimState = SoldierAnimState.Idle;
            soldierBase.Rotate = SpineAnimUtil.V2R(Vector3.down);
            soldierBase.MoveEndOffset = BottomSoldierMoveEndOffsetPos[index];
            soldierBase.TowerBase = _towerbase;
            soldierBase.AutoSkillLogicRun = AutoSkillLogicRun;
            soldierBase.AutoAlert = AutoAlert;
            soldierBase.ResetConfig(config, true);
            Vector3 pos = trans.localPosition + graphicAlert.transform.localPosition;
            // The target is the tower's local position plus the alert group's local position; with
            // no moveComponent nothing is moved.
            soldierBase.moveComponent?.ForciblyMoveOffset(pos);
            //对建筑强化的技能应用到单位上
            for (int i = 0; i < _towerbase.TowerStrengthens.Count; i++)
            {
                var row = _towerbase.TowerStrengthens[i];
                soldierBase.StrengthenSkill(row.SkillName, row.Strengthen);
            }
            _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, soldierBase);
        }
        public override void LogicUpdate()
        {
            base.LogicUpdate();
            // Respawn checks run after the base logic on every logic tick.
            updateCreateSoldier();
        }

		/// <summary>重置士兵组内偏移的距离</summary>
		public void ResetSoldierMoveEndOffset()
        {
            // Offsets exist only for groups of 2 or 3; other sizes get Vector3.zero from
            // GetMoveEndOffset.
            int len = BottomSoldierMoveEndOffsetPos.Length;
            for (int i = 0; i < len; i++)
            {
                BottomSoldierMoveEndOffsetPos[i] = GetMoveEndOffset(len, i);
                //如果已存在士兵 修改偏移量
                if (i < _towerbase.BottomSoldiers.Count)
                    if (_towerbase.BottomSoldiers[i] != null)
                        _towerbase.BottomSoldiers[i].MoveEndOffset = BottomSoldierMoveEndOffsetPos[i];
            }
        }
        /// <summary>获取士兵间组内偏移位置</summary>
        /// <param name="count">获取几人组的信息</param>
        /// <param name="index">获取组队数组的第几个位置</param>
        public static Vector3 GetMoveEndOffset(int count, int index)
        {
            Vector3 pos = Vector3.zero;
            if (count == 3)
            {
                // The config text holds one entry per slot separated by apostrophes, each made of
                // three backslash-separated floats x, y, z; index must be below the entry count.
                string[] texts = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SoldierGroupLocalPos_3].Text.Split('\'')[index].Split('\\');
                pos = new Vector3(StringHelper.ToFloat(texts[0]), StringHelper.ToFloat(texts[1]), StringHelper.ToFloat(texts[2]));
            }
            else if (count == 2)
            {
                string[] texts = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SoldierGroupLocalPos_2].Text.Split('\'')[index].Split('\\');
                pos = new Vector3(StringHelper.ToFloat(texts[0]), StringHelper.ToFloat(texts[1]), StringHelper.ToFloat(texts[2]));
            }
            return pos;
        }
    }
}
