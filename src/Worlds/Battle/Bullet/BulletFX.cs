using UnityEngine;

namespace Worlds.Battle.Bullet
{
	/// <summary>
	/// 炮塔技能的子弹
	/// </summary>
	public class BulletFX : BulletBase
	{
		
	}
}
