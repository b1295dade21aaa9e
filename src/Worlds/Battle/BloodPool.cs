/*
 * Throws a straight bullet and leaves a timed buff zone where it lands. Cast subscribes to the
 * Spine frame events. The first SkillAttack event unsubscribes, builds the attack data and fires,
 * so one cast makes one bullet. When the bullet ends its flight, onMoveEnd copies the Pool prefab
 * there, sets its lifetime and buff settings, and sizes its collider to the damage range.
 */
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
	public class BloodPool : DirectedSkillComp
	{
		public GameObject Pool;
		public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
		{
			base.ResetConfig(body, world, skill_ID);
			Data.AttackType = SkillAttackType.FarSkill;
			Data.TriggerOnMove = true;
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
			// Uses += and removes itself on the first SkillAttack, leaving any other subscribers
			// attached.
			_body.SpineController.OnFrameEvent += onFrameEvent;
			PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
		}
		
		private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
		{
			if (obj == SpineAnimFrameEventName.SkillAttack)
			{
				_body.SpineController.OnFrameEvent -= onFrameEvent;
				SetAttackData(BallisticType.Beline);
				_attackData.OnMoveEnd += onMoveEnd;
				_attackData.CreateBullet();
			}
		}

		private void Finish(SoldierAnimState state)
		{
			PlayAnima(SoldierAnimState.DirectedSkill_Finish);
		}
		
		private void onMoveEnd(BulletAttackData arg1, GameObject arg2)
		{
			Vector3 pos = arg2.transform.position;
			GameObject obj = GameObjectHelper.Copy(Pool, _world.Terrain.transform);
			var delay = obj.GetComponent<DestroyByWorldTime>();
			delay.Delay = SkillConfig.CallAlive[0];
			var buffArea = obj.GetComponent<BuffArea>();

			obj.transform.position = pos;
			obj.GetComponent<BulletDayNight>()?.Init();

			var range = SkillConfig.DamageRange;
			List<int> buffIds = SkillConfig.BuffId;
			buffArea.BuffIds = buffIds.ToArray();
			buffArea.Factions = new[] {Faction.Defender};
			buffArea.FromSoldier = _attackData.Origin;
			buffArea.FromSoldierSkill = _attackData.Skill;
			buffArea.NoLife = false;
			buffArea.MovingType = SkillConfig.MovingTypes.ToArray();
			buffArea.transform.position = pos;

			
			CapsuleCollider2D polygon = obj.GetComponent<CapsuleCollider2D>();
			// Width is the range's diameter and height is that divided by EllipseCollider2D.W_H:
			// range 3 with a W_H of 2 gives (6, 3).
			Vector2 size = new Vector2(range * 2, range * 2/ EllipseCollider2D.W_H);
			polygon.size = size;
		}
	}
}
