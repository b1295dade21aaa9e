/*
 * Serializable record of one robbing job: the soldier, the targeted good or cart, the good taken,
 * and flags for movement, completion and whether Callback runs.
 */
using System;
using Worlds.Battle.Cart;
using Worlds.Battle.Good;

namespace Worlds.Battle.NightRaid
{
    [Serializable]
    public class RobGood
    {
        public static int IncreaseID = 0;
        /// <summary>
        /// Keeps only the latest message; each call overwrites log.
        /// </summary>
        public void Log(string t)
        {
            log = t;
        }

        public string log = "";
        public int ID;
        public SoldierBase Soldier;
        public Action<RobGood> Callback;
        public GoodBase TargetGood;
        public CartBase TargetCart;
        public bool FromCart;
        public GoodBase Good;
        public bool Finish;//是否执行完成
        public bool DealCallBack;// 执行的时候发生逻辑变化，不用执行回调代理

        public bool MoveToTarget;//是否已开始移动
        public UnityEngine.Vector3 TargetPos;
    }
}
