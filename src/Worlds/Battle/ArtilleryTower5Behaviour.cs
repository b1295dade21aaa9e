/*
 * Artillery tower behaviour that can schedule a delayed area blast at a point and hides the
 * tower's base image when building starts. CreatHuoYouSkill starts a coroutine that waits three
 * seconds and plays a skill sound. It then collects soldiers inside the skill's damage range whose
 * factions and moving states match the origin's alert settings, and applies the skill's Damage1 to
 * each.
 */
using EVLARO.Play;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EVLARO.Core;
namespace Worlds.Battle
{
	public class ArtilleryTower5Behaviour : GeneralTowerBehaviour
    {
		public bool isPutShenghuo;
		public ArtilleryTower5Behaviour(TowerBase towerBase, BattleWorld world) : base(towerBase, world)
		{
		}
		public void CreatHuoYouSkill(BulletAttackData attackData, Vector3 point)
		{
			CoroutineHelper.Start(createExplode(attackData, point));
		}
		/// <summary>
		/// WaitForSeconds follows Unity's scaled time, so pausing or slowing time also delays the
		/// blast.
		/// </summary>
		private IEnumerator createExplode(BulletAttackData attackData, Vector3 pos)
		{
			yield return new WaitForSeconds(3f);
			MonoSingleton<AudioManagerSource>.I.PlayAsync( $"SFX_Skill{2097}_01");
			float r = attackData.SkillConfig.DamageRange;
			Faction[] alertFactions = attackData.Origin.Config.AlertFactions;
			MovingType[] alertMovingState = attackData.Origin.Config.AlertMovingState.ToArray();
			List<SoldierBase> soldiers = AttackCompute.OverlapEllipseSoldier(r, pos, alertFactions, alertMovingState);
			// One attackData instance is retargeted for each soldier in turn, so after the loop
			// its Target is the last soldier hit; an empty result does nothing.
			foreach (SoldierBase soldierBase in soldiers)
			{
				attackData.Target = soldierBase;
				attackData.SkillAttack(attackData.SkillConfig.Damage1);
			}
		}

		public override void Building()
		{
            base.Building();
            // The null-conditional skips hiding when the tower has no base image.
            TowerBase.BaseImage?.gameObject.SetActive(false);
        }
	}
}
