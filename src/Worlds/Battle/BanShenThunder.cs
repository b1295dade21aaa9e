/*
 * Summons a strike onto a nearby tower. The alert component reports towers entering and leaving
 * range, and base-type towers are kept in _towers. CanRun allows a cast only while that list is
 * non-empty. A run chains the Ready, Charge and Cast animations through callbacks. At Cast the
 * nearest tracked tower becomes the bullet's TargetTower, and StartPos makes the bullet start from
 * that tower's position.
 */
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
	public class BanShenThunder : DirectedSkillComp
	{
		public GameObject Prefab;
		/// <summary>
		/// Filled and emptied only by the alert callbacks; castSkill re-sorts it on every cast.
		/// </summary>
		private readonly List<TowerBase> _towers = new List<TowerBase>();
		
		public override void OnAlertComponentInit()
		{
			alertComponent.OnTowerEnter = onTowerEnter;
			alertComponent.OnTowerExit = onTowerExit;
			alertComponent.AlertTower = true;
		}

		private void onTowerExit(TowerBase obj)
		{
			_towers.Remove(obj);
		}

		private void onTowerEnter(TowerBase obj)
		{
			
			if (TowerTypeHelper.BaseTower(obj.TowerType))
			{
				Debug.Log($"[FG] {obj}");
				_towers.Add(obj);
			}
		}

		public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
		{
			base.ResetConfig(body, world, skill_ID);
			// Lets the skill fire with no enemy present and while the soldier walks, since its
			// target is a tower.
			Data.TriggerOnNoEnemy = true;
			Data.TriggerOnMove = true;
			Data.AttackType = SkillAttackType.Summon;
		}

		public override bool CanRun()
		{
			return _towers.Count > 0;
		}

		public override void LogicRun()
		{
			PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
		}

		private void Charge(SoldierAnimState state)
		{
			PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
		}

		private void Cast(SoldierAnimState state)
		{
			castSkill();
			PlayAnima(SoldierAnimState.DirectedSkill_Cast, OnAnimPlayEnd);
		}

		private void castSkill()
		{
			// Orders towers by whole-unit distance, rounded up: towers 2.3 and 2.9 away both
			// compare as 3, so either may come first.
			_towers.Sort((l,r)=>NumberHelper.Ceil((l.transform.position - _body.transform.position).magnitude) - NumberHelper.Ceil((r.transform.position - _body.transform.position).magnitude));
			_attackData = CreateBulletAttackData(BallisticType.TargetPoint);
			if (_attackData == null)
			{
				Debug.LogError("_attackData == null");
				return;
			}

			// A tracked tower may have left the range or been sold during the Ready or Charge
			// animation, so the list can be empty here.
			if (_towers.Count == 0)
			{
				return;
			}
			var tower = _towers[0];
			_attackData.TargetTower = tower;
			_attackData.CreateBullet();
			
			AudioManagerSource.I.PlayAsync("SFX_Skill1036_01");
		}

		private void OnAnimPlayEnd(SoldierAnimState obj)
		{
			PlayAnima(SoldierAnimState.DirectedSkill_Finish);
		}

		public override Vector3 StartPos(BulletAttackData atkData)
		{
			return atkData.TargetTower.transform.position;
		}

	}
}
