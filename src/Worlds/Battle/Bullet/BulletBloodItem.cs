/*
 * Blood particle child. On start, it switches its particle system to a stop callback so Unity
 * calls OnParticleSystemStopped when the effect ends, and it forwards that event to the
 * BulletBlood on its parent.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
	/// <summary>
	/// 血液数据
	/// </summary>
	[System.Serializable]
	public class BloodConfig
	{
		/// <summary>
		/// 血液颜色
		/// </summary>
		public BloodColor Color;

		/// <summary>
		/// 血液图片名
		/// </summary>
		public string Str;

		/// <summary>
		/// 血液数据层级
		/// </summary>
		public Transform Trs;
	}
	public class BulletBloodItem : MonoBehaviour
	{
		private BulletBlood bulletBlood;

		private ParticleSystem.MainModule mainModule;
		void Start()
		{
			// The BulletBlood is looked up on the direct parent, which must carry one for the
			// forwarded stop to work.
			bulletBlood = transform.parent.GetComponent<BulletBlood>();
			var particleSystem = GetComponent<ParticleSystem>();
			if (particleSystem != null)
			{
				mainModule = particleSystem.main;
				mainModule.stopAction = ParticleSystemStopAction.Callback;
			}
		}

		void OnParticleSystemStopped()
		{
			bulletBlood.OnParticleSystemStopped();
		}
	}
}
