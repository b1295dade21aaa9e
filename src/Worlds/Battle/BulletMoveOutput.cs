/*
 * Output side of the bullet-movement part. It keeps a reference to the battle world from
 * construction until Dispose, and its enable, disable and update hooks perform no work.
 */
using EVLARO.Core;
using EVLARO.Play;
using System;

namespace Worlds.Battle
{
    public class BulletMoveOutput : IPartOutput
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
        public BulletMoveOutput(BattleWorld world)
        {
            this._world = world;
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            // Clears the world reference. Any later hook using _world would see null.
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
