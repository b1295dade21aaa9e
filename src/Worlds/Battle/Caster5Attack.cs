/*
 * Ranged common attack, off during near combat. It fires a straight bullet on the Attack frame
 * event and ends the life cycle when the throw animation ends. It also animates the tower's main
 * Spine skeleton alongside the soldier.
 */
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
	/// <summary>
	/// 法师攻击
	/// </summary>
	public class Caster5Attack : SkillComp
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
			_body.TowerBase.MainSpine.AnimationState.SetAnimation(0, "Attack", false);
			// A delay of 0 queues the looping Normal animation to start when the one-shot Attack
			// finishes, returning the tower to idle.
			_body.TowerBase.MainSpine.AnimationState.AddAnimation(0, "Normal", true, 0);

			_body.SpineController.OnFrameEvent = onFrameEvent;
			_body.SpineController.Play(SoldierAnimState.AttackThrow, ID, Level, onAnimPlayEnd, false, _body.FarAttackSpeed);
			SetAttackData(BallisticType.Beline);
		}
		private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
		{
			if (obj == SpineAnimFrameEventName.Attack)
			{

				_attackData.CreateBullet(ReFindEnemy: true);
			}
			AudioManagerSource.I.PlayAsync($"SFX_Skill{(int) ID}_01");
		}

		private void onAnimPlayEnd()
		{
			TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
		}
	}
}
