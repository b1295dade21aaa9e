/*
 * Ranged skill. After base.LogicRun, the Ready and Charge animations chain, and Charge plays the
 * sound. Cast builds target-point attack data and replaces the frame-event handler. Each
 * SkillAttack event fires a bullet and marks skillCasted. The end of the Cast animation ends the
 * life cycle, with no Finish animation.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
	/// <summary>
	/// 5级的大震荡
	/// </summary>
	public class CaiQiZongHeng : DirectedSkillComp
	{
		public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
		{
			base.ResetConfig(body, world, skill_ID);
			Data.AttackType = SkillAttackType.FarSkill;
		}

		public override void LogicRun()
		{
			base.LogicRun();
			StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
		}

		private void Charge(SoldierAnimState state)
		{
			AudioManagerSource.I.PlayAsync($"SFX_Skill{(int) ID}_01");
			StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
		}

		private void Cast(SoldierAnimState state)
		{
			SetAttackData(BallisticType.TargetPoint);
			_body.SpineController.OnFrameEvent = onFrameEvent;
			StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd));
		}

		private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
		{
			if (obj == SpineAnimFrameEventName.SkillAttack)
			{
				_attackData.CreateBullet();
				skillCasted = true;
			}
		}

		private void onAnimPlayEnd(SoldierAnimState obj)
		{
			TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
		}
	}
}
