/*
 * Ranged common attack, switched off while the body is in near combat. LogicRun sets the frame
 * handler, plays the throw animation at the body's far attack speed and prepares straight-line
 * attack data. The Attack frame event fires a bullet that looks for a new enemy, and the end of
 * the animation finishes the life cycle.
 */
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
	/// <summary>
	/// 法师攻击 远程普攻 持续篇 1
	/// </summary>
	public class Caster1Attack : SkillComp
	{
		public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
		{
			base.ResetConfig(body, world, skill_ID);
			Data.AttackType = SkillAttackType.FarCommonAttack;
			Data.TriggerOnMove = true;
		}
		
		private bool active
		{
			get
			{
				if (_body.enemyComponent.IsInNearAttack)
				{
					return false;
				}
				return true;
			}
		}
		
		public override bool IsActive()
		{
			if (!base.IsActive())
			{
				return false;
			}
			return active;
		}
		
		public override void LogicRun()
		{
			_body.SpineController.OnFrameEvent = onFrameEvent;
			_body.SpineController.Play(SoldierAnimState.AttackThrow, ID, Level, onAnimPlayEnd, false, _body.FarAttackSpeed);
			SetAttackData(BallisticType.Beline);
			
			// Extra sound for this one soldier type only, matched by its configured name.
			if (_body.Config.SoldierType == "浴火祭司")
			{
				AudioManagerSource.I.PlayAsync($"SFX_Skill231_01");
			}
		}
		
		private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
		{
			if (obj == SpineAnimFrameEventName.Attack)
			{
				_attackData.CreateBullet(ReFindEnemy: true);
			}
			AudioManagerSource.I.PlayAsync($"SFX_Skill{(int) ID}_01");
		}
		
		public override Vector3 GetMoveEndPos(SoldierBase tar, ref float moveTime, out float gravity)
		{
			moveTime = 0;
			gravity = 0;
			// If the shooter or target is dead or gone, the bullet heads for LastAttackPos;
			// otherwise it heads for the target's current position, with zero move time and
			// gravity.
			if (_body == null || _body.IsDeath || tar == null || tar.IsDeath)
			{
				_attackData.PredictPos = LastAttackPos;
				return _attackData.PredictPos;
			}
			
			return tar.transform.position;
		}
		
		private void onAnimPlayEnd()
		{
			TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
		}
	}
}
