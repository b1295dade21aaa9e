/*
 * Ranged common attack with two extra effects. Like the other caster attacks, it is off during
 * near combat, plays the throw animation and fires on the Attack frame event. That event also
 * rolls the LightningSpell chance when the body has that skill, and on success sets a flag on the
 * tower behaviour. While isCanUseWithUrgentHaste is true, BeforeAttackOther and OnAttackOtherDeath
 * raise the skill manager's WithUrgentHaste chance by the skill level's Damage1 and Damage2.
 */
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
	/// <summary>
	/// 浪人攻击 
	/// </summary>
	public class Caster4Attack : SkillComp
	{
		public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
		{
			base.ResetConfig(body, world, skill_ID);
			Data.AttackType = SkillAttackType.FarCommonAttack;
			Data.TriggerOnMove = true;
		}

		/// <summary>
		/// One instance per component, so its state carries across attacks.
		/// </summary>
		private PRDRandom pRDRandom = new PRDRandom();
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
		}
		
		private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
		{
			if (obj == SpineAnimFrameEventName.Attack)
			{
				AudioManagerSource.I.PlayAsync($"SFX_Skill{(int) ID}_01");
				if (!_body.skillManager.isCanUseWithUrgentHaste)
				{
					// While isCanUseWithUrgentHaste is false, the bullet is created with the
					// WithUrgentHaste argument; otherwise it is created plainly.
					_attackData.CreateBullet(null, false, "WithUrgentHaste",ReFindEnemy: true);
				}
				else
				{
					_attackData.CreateBullet(ReFindEnemy: true);
				}
				
                var lightningSpell = _body.skillManager.Skills.Find(k => k.ID == SkillNames.LightningSpell);
                if (lightningSpell == null)
                {
                    return;
                }

                var levelConfig = GlobalConfig.GetSkillConfig(SkillNames.LightningSpell, lightningSpell.Level);
                // The chance comes from LightningSpell's config at the level the body holds. On
                // success the tower behaviour, which must be a CasterTower4Behaviour, is flagged
                // to use the spell.
                if (pRDRandom.MathRandom(levelConfig.Probability, ""))
                {
	                ((_body.TowerBase.TowerBehaviour as CasterTower4Behaviour)!).isCanUseLightningSpell = true;
                }
            }
		}
		
		/// <summary>
		/// 每次普攻最后一击
		/// </summary>
		public override void OnAttackOtherDeath(BulletAttackData attackData)
		{
			base.OnAttackOtherDeath(attackData);

			if (_body.skillManager.isCanUseWithUrgentHaste)
			{
				var withUrgentHaste = _body.skillManager.Skills.Find(k => k.ID == SkillNames.WithUrgentHaste);
				if (withUrgentHaste == null)
				{
					return;
				}

				var levelConfig = GlobalConfig.GetSkillConfig(SkillNames.WithUrgentHaste, withUrgentHaste.Level);
				// The int cast truncates: a Damage2 of 7.9 adds 7.
				_body.skillManager.addWithUrgentHasteProbablily((int)levelConfig.Damage2);
			}
		}

		public override void BeforeAttackOther(BulletAttackData attackData)
		{
			base.BeforeAttackOther(attackData);
			if (_body.skillManager.isCanUseWithUrgentHaste)
			{
				var withUrgentHaste = _body.skillManager.Skills.Find(k => k.ID == SkillNames.WithUrgentHaste);
				if (withUrgentHaste == null)
				{
					return;
				}

				var levelConfig = GlobalConfig.GetSkillConfig(SkillNames.WithUrgentHaste, withUrgentHaste.Level);
				_body.skillManager.addWithUrgentHasteProbablily((int)levelConfig.Damage1);
			}	
		}


		private void onAnimPlayEnd()
		{
			TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
		}
	}
}
