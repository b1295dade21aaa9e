/*
 * Runs the player's battle skills and acts as the position operation that targets them. A select
 * message either stores the skill and broadcasts a show-panel message carrying this object, or
 * clears it and fires OnCancelOperate when the same skill is selected again. A confirmed point
 * then casts the skill from a hidden player soldier and reports it to scoring. The hero skill slot
 * resolves to the main hero's talent skill, and its icon, cursor sprite and cooldown are copied
 * from that skill's config during construction.
 */
using EVLARO.Core;
using EVLARO.Play;

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

using Worlds.GameMap;

namespace Worlds.Battle
{
	public class PlayerSkillPart : Part<BattleWorld>, IPositionOperate
	{
		private PlayerSkillPartInput _partInput;
		private PlayerSkillPartOutput _partOutput;
		private SkillNames _currentSkillName;

		/// <summary>
		/// Only the three player skills map to an operation. Every other value, None included,
		/// gives PositionOperateId.None.
		/// </summary>
		public PositionOperateId OperateId
		{
			get
			{
				if (_currentSkillName == SkillNames.LeiPiJiNeng)
					return PositionOperateId.LightningStrike;
				if (_currentSkillName == SkillNames.ZhaoHuanYongBing)
					return PositionOperateId.Mercenary;
				if (_currentSkillName == SkillNames.HeroSkill)
					return PositionOperateId.HeroSkillCast;
				return PositionOperateId.None;
			}
		}

		public Vector3 OriginPoint => _world.Terrain.transform.position;

		/// <summary>
		/// Zero range makes the position-operation input and output fall back to a fixed 4000-unit
		/// diameter.
		/// </summary>
		public float MovingRange => 0;

		public TerrainType[] MovingArea
		{
			get
			{
				var currentSkillName = _currentSkillName;
				// The hero slot takes its allowed terrain tags from the resolved hero skill's
				// level-1 config, not from the slot's own config.
				if (currentSkillName == SkillNames.HeroSkill)
					currentSkillName = HeroSkill();
				return GlobalConfig.GetSkillConfig(currentSkillName, 1).ThrSkillTag;
			}
		}

		public System.Action OnCancelOperate { get; set; }

		public SoldierBase Player { get; private set; }
		public bool CanCastSkill
		{
			get
			{
				if (_world.GamePause)
					return false;
				// No skill can be selected while the game is paused or during turn 0.
				if (_world.Part<SoldierBuilderManager>().CurrentTurn == 0)
					return false;
				return true;
			}
		}

		/// <summary>
		/// CanCast returns false for any skill that has no entry here.
		/// </summary>
		public Dictionary<SkillNames, IPlayrSkillItem> Items = new Dictionary<SkillNames, IPlayrSkillItem>();

		public PlayerSkillPart(WorldBase worldBase) : base(worldBase)
		{
			_partInput = new PlayerSkillPartInput(_world);
			_partOutput = new PlayerSkillPartOutput(_world);

			// Must run before initHeroSkillConfig, which adds the hero skill to Player.
			createPlayer();

			initHeroSkillConfig();
		}

		public override void Dispose()
		{
			_partInput.Dispose();
			_partOutput.Dispose();
		}

		public override void OnEnable()
		{
			base.OnEnable();
			_partInput?.OnEnable();
			_partOutput?.OnEnable();

			addListener();
		}

		public override void OnDisable()
		{
			base.OnDisable();
			_partInput.OnDisable();
			_partOutput.OnDisable();

			removeListener();
		}

		private void addListener()
		{
			_world.Messenger.Add(BattleWorldMsgID.PlayerSkill_Select, onSelect);
			_world.Messenger.Add(BattleWorldMsgID.Hero_Select, onHeroSelect, 12);
		}

		private void removeListener()
		{
			_world.Messenger.Remove(BattleWorldMsgID.PlayerSkill_Select, onSelect);
			_world.Messenger.Remove(BattleWorldMsgID.Hero_Select, onHeroSelect);
		}

		private void onHeroSelect(object obj)
		{
			// Picking a hero cancels any pending skill selection.
			CancelSelect();
		}

		public bool CanCast(SkillNames skill)
		{
			return Items.ContainsKey(skill) && Items[skill].CanCast();
		}

		private void onSelect(object obj)
		{
			if (!CanCastSkill)
				return;

			SkillNames skill = (SkillNames)obj;
			// Selecting the current skill again toggles it off.
			if (skill == _currentSkillName)
			{
				_currentSkillName = SkillNames.None;
				OnCancelOperate?.Invoke();
				return;
			}

			_currentSkillName = skill;
			_world.Messenger.Broadcast(BattleWorldMsgID.PositionOperate_ShowPanel, this);
		}

		public void CancelSelect()
		{
			// Rebroadcasting the current skill goes through onSelect's toggle path, which clears
			// the selection and fires OnCancelOperate.
			if (_currentSkillName != default(SkillNames))
				_world.Messenger.Broadcast(BattleWorldMsgID.PlayerSkill_Select, _currentSkillName);
		}

		public override void LogicUpdate()
		{
			_partInput?.LogicUpdate();
			_partOutput?.LogicUpdate();
		}

		public void PositionOperate_InArea(Vector3 point)
		{
			// The cast message goes out first. Then the player's matching SkillComp casts at the
			// point, the score is updated, and the selection is reset so the next select starts
			// fresh.
			_world.Messenger.Broadcast(BattleWorldMsgID.PlayerSkill_Cast, _currentSkillName);
			SkillComp skill = Player.skillManager.Skills.Find(s => s.ID == _currentSkillName);
			skill.PlayerSkillCast(point);
			_world.Part<ScorePart>().SkillCast(_currentSkillName);
			_currentSkillName = SkillNames.None;
		}

		public void OperateCancel()
		{
			CancelSelect();
		}

		public bool CanMove(Vector3 point)
		{
			// For the hero slot, the point is accepted only when the hero is idle or busy with a
			// skill whose Data.Order is lower than the hero skill's. Every other skill always
			// accepts.
			if (_currentSkillName == SkillNames.HeroSkill)
			{
				SkillNames heroSkill = _world.Part<PlayerSkillPart>().HeroSkill();

				SoldierBase hero = _world.Part<Hero>().Heros[0];
				// A null first hero means the hero is dead, so the click is refused.
				if (hero == null)
				{
					Debug.Log("英雄已死亡 操作无效");
					return false;
				}
				SkillComp current = hero.skillManager.CurrentSkill;
				SkillComp heroSkillComp = hero.skillManager.Skills.Find(s => s.ID == heroSkill);

				if (current == null || current.Data.Order < heroSkillComp.Data.Order)
					return true;
				else
					return false;
			}
			return true;
		}

		public void PositionOperate_OutArea(Vector3 point)
		{
		}

		private void initHeroSkillConfig()
		{
			// A locked hero skill skips all of this, and Player then gets no HeroSkill entry.
			if (IsLocking(_world, SkillNames.HeroSkill))
				return;

			var config = GlobalConfig.GetSkillConfig(HeroSkill(), 1);
			foreach (var item in GlobalConfig.PlayerSkillListConfigs)
			{
				// Writes into the shared global list, so every reader of PlayerSkillListConfigs
				// sees the resolved hero skill's icon.
				if (item.SKillName == SkillNames.HeroSkill)
					item.Icon = config.Icon;
			}
			foreach (var item in CursorCtrl.I.Units)
			{
				if (item.ID == CursorCtrlMode.Skill_3)
				{
					var image = item.Cursor.transform.Find("icon").GetComponent<Image>();
					// WaitForCompletion blocks until the sprite has loaded.
					image.sprite = Addressables.LoadAssetAsync<Sprite>(
						"Worlds/Battle/PlayerSkillPart/Spine/" + config.CastIcon + ".png").WaitForCompletion();
				}
			}
			// The slot's config takes the resolved skill's cooldown.
			GlobalConfig.GetSkillConfig(SkillNames.HeroSkill, 1).Cd = config.Cd;

			Player.skillManager.Add(SkillNames.HeroSkill, 1);
		}

		private void createPlayer()
		{
			SoldierConfig config = GlobalConfig.SoldierConfigs["玩家"];
			Player = SoldierBase.Create(_world.Terrain.transform);
			// The player soldier has no body on the field, so it is parked 100000 units off on x
			// and y relative to the terrain.
			Player.LocalPos = new Vector3(100000, 100000, 0);
			Player.ResetConfig(config, true);
			// Announces the new soldier to every Soldier_Create listener.
			_world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, Player);
		}

		public SkillNames HeroSkill()
		{
			// Gives None while the hero skill is locked. Otherwise the skill comes from the main
			// hero's talent config.
			if (IsLocking(_world, SkillNames.HeroSkill))
				return SkillNames.None;
			else
				return GlobalConfig.GetHeroTalentConfig(_world.MainHero, 5, 1).Skill;
		}

		public static bool IsLocking(BattleWorld world, SkillNames skill)
		{
			// The hero skill is locked when the world has no hero player skill set. LeiPiJiNeng is
			// locked when listed in SkillLock. ZhaoHuanYongBing is locked when listed, and also
			// when the scene order is not 1 and the current save record has no map scene with
			// Order 1 and HP above 0. Other skills are never locked.
			bool isLocking = false;
			switch (skill)
			{
				case SkillNames.HeroSkill:
					if (world.HeroPlayerSKill == default(SkillNames))
						isLocking = true;
					break;
				case SkillNames.LeiPiJiNeng:
					if (world.SkillLock.Contains(skill))
						isLocking = true;
					break;
				case SkillNames.ZhaoHuanYongBing:
					if (world.SkillLock.Contains(skill))
						isLocking = true;

					GameRecordData dt = GameRecordDatas.RecordDatas.Records[world.RecordDataIndex];
					if (world.SceneConfig.SceneOrder != 1 && !dt.MapSceneDatas.Exists(msd => msd.Order == 1 && msd.HP > 0))
						isLocking = true;
					break;
				default:
					break;
			}
			return isLocking;
		}
	}
}
