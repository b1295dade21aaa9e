/*
 * Holds the battle world reference for the bullet-movement part. Its enable, disable and update
 * hooks perform no work.
 */
using EVLARO.Core;
using EVLARO.Play;
using System;
using UnityEngine;

namespace Worlds.Battle
{
    public class BulletMoveInput : IPartInput
	{
		#region 外部变量声明 
		private BattleWorld _world;

		#endregion
		#region 内部变量声明

		#endregion
		#region 外部接口、回调 

		#endregion
		#region 内部接口
		#endregion

		#region Init
		public BulletMoveInput(BattleWorld world)
		{
			this._world = world;
		}
		#endregion

		#region IDisposable
		public void Dispose()
		{
			// After Dispose the world reference is null, so nothing here should run once the part
			// is disposed.
			_world = null;
		}
		#endregion

		#region IEnabled
		public void OnEnable()
		{
			addListener();
		}

		public void OnDisable()
		{
			removeListener();
		}

        private void addListener()
        {

        }

        private void removeListener()
        {

        }

        #endregion

        #region ILogicUpdate 
        public void LogicUpdate()
        {
            
        }
        #endregion
    }
}
