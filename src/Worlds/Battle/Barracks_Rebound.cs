/*
 * Melee area skill. LogicRun calls Ridicule on the target, then the Ready, Charge, Cast and Finish
 * animations chain through coroutines, each started from the previous one's end callback. At Cast
 * every soldier within DamageRange is hit at once.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
	/// <summary>
	/// 震荡波 5
	/// </summary>
	public class Barracks_Rebound : DirectedSkillComp
	{
		public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
		{
			base.ResetConfig(body, world, skill_ID);
			Data.AttackType = SkillAttackType.NearSkill;
			if (Level < 2)
			{
				AudioManagerSource.I.PlayAsync($"VO_Skill{(int) ID}_01");
			}
		}

		public override void LogicRun()
		{
			_body.enemyComponent.Ridicule(Target);
			StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge, true));
		}

		private void Charge(SoldierAnimState state)
		{
			StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
		}

		private void Cast(SoldierAnimState state)
		{
			foreach (var soldier in DamageRangeSoldiers(SkillConfig.DamageRange))
			{
				// BallisticType.None with GeneralAttack applies the hit directly, with no flying
				// bullet; soldiers that get no attack data are skipped.
				BulletAttackData atkData = CreateBulletAttackData(BallisticType.None, soldier);
				if (atkData != null)
				{
					atkData.GeneralAttack();
				}
			}
			
			AudioManagerSource.I.PlayAsync($"SFX_Skill{(int) ID}_01");
			StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
		}
		
		
		private void Finish(SoldierAnimState state)
		{
			StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish));
		}
	}
}
