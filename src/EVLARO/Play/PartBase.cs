using EVLARO.Core;
using UnityEngine;

namespace EVLARO.Play
{
    /// <summary>
    /// 功能
    /// </summary>
    public abstract class PartBase : IPart
    {
        /// <summary>
        /// The world argument is not stored here; Part&lt;T&gt; keeps its own typed reference.
        /// </summary>
        public PartBase(WorldBase playManager) { }

        //控制功能开关
        public bool Enabled { get; private set; }

        /// <summary>
        /// World对象释放的时候，调用这个方法
        /// </summary>
        public virtual void Dispose() { }

        /// <summary>
        /// 关闭功能，功能调用 IDisable，用来取消事件监听之类的操作
        /// </summary>
        public virtual void OnDisable()
        {
            // Enabled is set only by these base methods, so overrides must call base to keep it
            // accurate.
            Enabled = false;
        }

        /// <summary>
        /// 打开功能，功能调用 IEnable ，用来初始化或添加事件监听
        /// </summary>
        public virtual void OnEnable()
        {
            Enabled = true;
        }

        /// <summary>
        /// 重开游戏会调用这个方法，功能将状态复原
        /// </summary>
        public virtual void Restart() { }

        /// <summary>
        /// 逻辑更新
        /// </summary>
        public virtual void LogicUpdate()
        {
        }
    }
}
