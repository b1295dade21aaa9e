using UnityEngine;

namespace Worlds.Battle.Bullet
{
	/// <summary>
	/// 子弹类
	/// </summary>
	public class BulletPredict : MonoBehaviour
	{
		/// <summary>
		/// 发射时间
		/// </summary>
		public float moveTime;

		/// <summary>
		/// 重力
		/// </summary>
		public float gravity;

		/// <summary>
		/// 目标坐标
		/// </summary>
		public Vector3 pos;

		/// <summary>
		/// 发射子弹的士兵
		/// </summary>
		public SoldierBase Origin;
	}
}
