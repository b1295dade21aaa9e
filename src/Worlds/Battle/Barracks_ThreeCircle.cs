/*
 * Reapplies the first configured buff from the tower on every level change; the voice line plays
 * only below level 2.
 */
using EVLARO.Core;

namespace Worlds.Battle
{
	/// <summary>
	/// 士兵基地_三重铠甲 最大等级5 
	/// </summary>
	public class Barracks_ThreeCircle : SkillComp
	{
		public override void OnLevelChange()
		{
			base.OnLevelChange();
			
			if (SkillConfig.BuffId.Count == 0)
			{
				UnityEngine.Debug.LogError("精兵重铠技能配置错误");
				return;
			}
			_body.buffManager.AddFromTower(_body.TowerBase, ID, SkillConfig.BuffId[0]);

			if (Level < 2)
			{
				AudioManagerSource.I.PlayAsync($"VO_Skill{(int) ID}_01");
			}
		}
	}
}
