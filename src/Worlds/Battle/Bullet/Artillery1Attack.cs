/*
 * Cannonball explosion at the bullet's landing point. It broadcasts ArtilleryTowerAttack with the
 * position and hides itself. It then gives each living soldier of an alert faction and moving type
 * inside an elliptical area its own parabola attack. Far targets may get a damage modifier, and a
 * tower stun buff is added on hits that are neither dodged nor blocked by invincibility when the
 * per-explosion dizziness roll succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Worlds.Battle.Bullet
{
	/// <summary>
	/// 大炮发射的子弹爆炸
	/// </summary>
	public class Artillery1Attack : BulletFX
	{

        Faction[] AlertFactions;

		List<MovingType> AlertMovingState = new List<MovingType>();

        public override void LogicStart()
		{
			base.LogicStart();
			AlertFactions = AttackData.Origin.Config.AlertFactions;
			AlertMovingState = AttackData.Origin.Config.AlertMovingState.ToList();
			// Appending Invisible means invisible soldiers are hit regardless of the config list.
			AlertMovingState.Add(MovingType.Invisible);
		}

		/// <summary>
		/// 移动结束之前
		/// </summary>
		public override void BeforeMoveEnd()
		{
			Hit = true;
		}

		/// <summary>
		/// 攻击
		/// </summary>
		public override void Attack()
		{
            Vector3 Pos = transform.position;
            // The position is captured and broadcast before Hide, so listeners receive the
            // explosion point.
            _world.Messenger.Broadcast(BattleWorldMsgID.ArtilleryTowerAttack, Pos);
            Hide();
            var SkillConfig = AttackData.SkillConfig;
            var DamageRange = SkillConfig.DamageRange;
			var collider2Ds = Physics2D.OverlapCapsuleAll(Pos, new Vector2(2 * DamageRange, 2 * DamageRange / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
		    float atkper = _world.BattleTalentConfig.Skill_ArtilleryAttackAttenuation;
		    float dizzinessper = _world.BattleTalentConfig.ArtilleryTowerDizziness;
            // Both rolls happen once per explosion, so every target shares the same bonus and stun
            // outcome; damageAdd is 1 with chance atkper and Damage2 otherwise.
            float damageAdd = UnityEngine.Random.Range(0, 1f) < atkper ? 1 : SkillConfig.Damage2;
            bool isDizziness = UnityEngine.Random.Range(0, 1f) < dizzinessper;
            List<SoldierBase> soldierBases = new List<SoldierBase>();

			for (int i = 0; i < collider2Ds.Length; i++)
			{
				SoldierBase soldier = collider2Ds[i].GetComponent<SoldierBase>();
				if (soldier != null && !soldier.IsDeath && System.Array.Exists(AlertFactions, f => f == soldier.Faction) && AlertMovingState.Contains(soldier.MovingType))
				{
					// Soldiers that own more than one collider in the area are listed only once.
					if(!soldierBases.Contains(soldier))
					{
						soldierBases.Add(soldier);
                    }
                }
            }

			foreach(var soldier in soldierBases)
			{
				var attackData = this.AttackData.SkillComp?.CreateBulletAttackData(BallisticType.Parabola);
				if (attackData != null)
				{
					attackData.Target = soldier;
					// Only targets beyond DamageRange×Damage1 from the centre get PowerAddPercent;
					// with range 100 and Damage1 0.6, that is anyone past 60 units.
					if ((Pos - soldier.transform.position).magnitude > DamageRange * SkillConfig.Damage1)
					{
						attackData.PowerAddPercent = damageAdd;
					}
					attackData.GeneralAttack();
					// 如果没被闪避或者免伤，命中的概率使人眩晕
					if (!attackData.Dodge && !attackData.Invincible && isDizziness)
					{
						// 添加眩晕Buff
						attackData.SkillComp.AddBuffFromTower(soldier);
                    }
				}
			}
			// Unity needs an active GameObject to start the Destory coroutine.
			gameObject.SetActive(true);
			StartCoroutine(Destory(false));
		}
	}
}
