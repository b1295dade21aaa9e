/*
 * Ranged skill that chains the Ready, Charge, Cast and Finish animations. The target-point bullet
 * is made and fired as Cast begins, not on a frame event. On setup the voice line plays only below
 * level 2.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
	public class Caster_ElectricShock : DirectedSkillComp
	{
		public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
		{
			base.ResetConfig(body, world, skill_ID);
			Data.AttackType = SkillAttackType.FarSkill; 
			if (Level < 2)
			{
				AudioManagerSource.I.PlayAsync($"VO_Skill{(int) ID}_01");
			}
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
			SetAttackData(BallisticType.TargetPoint);
			_attackData.CreateBullet();
			PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
		}
		
		private void Finish(SoldierAnimState state)
		{
			PlayAnima(SoldierAnimState.DirectedSkill_Finish);
		}
	}
}
