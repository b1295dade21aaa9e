/*
 * Melee skill that engages its target. LogicRun makes the target the body's near-attack enemy and
 * registers the body in the target's enemy list as near. It then chains the Ready, Charge, Cast
 * and Finish animations. Cast applies the first configured buff if the target is still set.
 */
using EVLARO.Core;

namespace Worlds.Battle
{
	/// <summary>
	/// 灼烧 3 最大等级4
	/// </summary>
	public class Burn : DirectedSkillComp
	{
		public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
		{
			base.ResetConfig(body, world, skill_ID);
			Data.AttackType = SkillAttackType.NearSkill;
		}

		public override void LogicRun()
		{
			_body.enemyComponent.NearAttackEnemy = Target;
			Target.enemyComponent.Add(_body, SoldierEnemyType.Near);
			StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge, true));
		}

		private void Charge(SoldierAnimState state)
		{
			StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
		}

		private void Cast(SoldierAnimState state)
		{
			if (Target != null)
			{
				Target.buffManager.AddFromSoldier(_body, ID, SkillConfig.BuffId[0]);
			}
			StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
		}
		
		private void Finish(SoldierAnimState state)
		{
			StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish));
		}
	}
}
