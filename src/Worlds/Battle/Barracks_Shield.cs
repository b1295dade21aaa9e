/*
 * Passive that, when off cooldown, stops a lethal hit at 1 HP and grants the first configured buff
 * from the tower.
 */
using EVLARO.Core;

namespace Worlds.Battle
{
	/// <summary>
	/// 皇室盾牌 5
	/// </summary>
	public class Barracks_Shield : SkillComp
	{
		public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
		{
			base.ResetConfig(body, world, skill_ID);
			Data.AutoRun = false;
			if (Level < 2)
			{
				AudioManagerSource.I.PlayAsync($"VO_Skill{(int) ID}_01");
			}
			// LastRunAt holds the time of the last trigger and is written when the shield fires;
			// -1000 puts that time well before the battle starts.
			LastRunAt = -1000;
		}

		public override void BeAttacked(BulletAttackData attackData)
		{
			if (CdRemain > 0)
			{
				return;
			}

			var hp = 1;
			// 会被击杀
			if (_body.HP - attackData.Hurt < hp)
			{
				LastRunAt = _world.WorldTime;
				if (SkillConfig.BuffId.Count == 0)
				{
					UnityEngine.Debug.LogError("[Barracks_Shield]技能配置错误");
					return;
				}
				
				if (_body.HP - attackData.Hurt < hp)
				{
					// Clamps damage so HP ends at exactly 1: at HP 50, a hit for 80 becomes a hit
					// for 49.
					attackData.Hurt = _body.HP - hp;
				}
				
				attackData.NextCal = false;
				
				UnityEngine.Debug.Log($"[Barracks_Shield]添加Buff,{SkillConfig.BuffId[0]}");
				_body.buffManager.AddFromTower(_body.TowerBase, ID, SkillConfig.BuffId[0]);
				AudioManagerSource.I.PlayAsync($"SFX_Skill{(int) ID}_01");
			}
		}
	}
}
