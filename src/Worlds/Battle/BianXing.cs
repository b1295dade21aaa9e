/*
 * Transforms the soldier when a hit would leave it alive below the Life share of max HP. With
 * MaxHP 1000 and Life 0.3, a hit leaving 250 triggers it, while one leaving 0 does not.
 */
namespace Worlds.Battle
{
	public class BianXing : SkillComp
	{
		// 在伤害计算时检测生命值
		public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
		{
			base.ResetConfig(body, world, skill_ID);
			Data.AutoRun = true;
		}
		
		public override void BeAttacked(BulletAttackData attackData)
		{
			var hp = _body.HP - attackData.Hurt;
			if (hp < _body.MaxHP * SkillConfig.Life && hp > 0)
			{
				LastRunAt = _world.WorldTime;
				attackData.NextCal = false;
				_body.Deformation(SkillConfig.GetCallConfig(0).Call);
				foreach (var buffId in SkillConfig.BuffId)
				{
					_body.buffManager.AddFromSoldier(_body, ID, buffId);
				}
			}
		}
	}
}
