/*
 * Drives a raiding soldier that walks to goods or carts detected by its alert area and takes a
 * good to carry. Alert callbacks turn each detection into a request in robQueue. Update starts
 * DealRobQueue whenever the component is free; that pass picks the first unfinished request,
 * resolves a target position and walks the body there on a one-point path through MoveToPos. It
 * then finishes through RobEnd, either directly or after NightRaidPart creates the good from a
 * cart. RobEnd attaches the good and puts the body back on its saved road path through
 * RefreshMove. On death the carried good is destroyed if the death type is ToEnd and dropped
 * otherwise.
 */
using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{

    public class NightRaidLogic : DirectedSkillComp
    {
        [Header("夜袭警戒框")]
        public NightRaid.NightRaidAlertComponent alert;

        [Header("抢劫队列"), SerializeField]
        private List<NightRaid.RobGood> robQueue = new List<NightRaid.RobGood>();

        [Header("当前执行的操作"), SerializeField]
        private NightRaid.RobGood curRob = null;

        [Header("回调队列"), SerializeField]
        private List<NightRaid.RobGood> callbackQueue = new List<NightRaid.RobGood>();

        [Header("身上的货物"), SerializeField]
        private Good.GoodBase good = null;

        /// <summary>
        /// A copy of the body's road path, taken the first time MoveToPos runs and reused by
        /// RefreshMove to return the body to its road. It stays null until a move has happened, and
        /// Reverse flips it in place, so the stored order changes.
        /// </summary>
        private List<Vector3> TempPath;
        [SerializeField]
        private int pathIdx;

        [Header("是否空闲"), SerializeField]
        private bool free = true;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            this.Data.AttackType = SkillAttackType.NightRaid;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();

            alert.Range = this.SkillConfig.Range;
            // Both cart and ground detections feed the same queue.
            alert.OnCartEnter = OnCartEnter;
            alert.OnGoodEnter = OnGoodEnter;
        }

        public override bool IsActive()
        {
            return false;
        }


        /// <summary>
        /// 进入车队
        /// </summary>
        void OnCartEnter(Cart.CartBase cart)
        {
            StartCoroutine(TakeGoodFromCart(cart));
        }

        void OnGoodEnter(Worlds.Battle.Good.GoodBase good)
        {
            StartCoroutine(TakeGoodFromGround(good));
        }

        /// <summary>
        /// 抢劫车队
        /// </summary>
        IEnumerator TakeGoodFromCart(Cart.CartBase cart)
        {
            // A unit that is already carrying a good refuses the cart and logs a warning with its
            // soldier index.
            if (!CheckRob())
            {
                Debug.LogWarning($"[NightRaid]{_body.SoldierIndex},不允许抢劫");
                yield break;
            }

            // A cart request carries no target good; the good is produced later by NightRaidPart.
            Rob(null, cart);
        }

        NightRaid.RobGood Rob(Good.GoodBase targetGood, Cart.CartBase targetCart)
        {
            NightRaid.RobGood rob = new NightRaid.RobGood();
            rob.ID = ++NightRaid.RobGood.IncreaseID;
            rob.TargetGood = targetGood;
            rob.TargetCart = targetCart;

            robQueue.Add(rob);
            return rob;
        }



        /// <summary>
        /// 从地上获取货物
        /// </summary>
        IEnumerator TakeGoodFromGround(Good.GoodBase targetGood)
        {
            // Goods already held by a soldier or flagged as not robbable are ignored.
            if (targetGood.Soldier != null || !targetGood.CanRob)
                yield break;

            if (!CheckRob())
                yield break;

            if (targetGood == null || targetGood.gameObject == null)
                yield break;
            Rob(targetGood, null);
        }

        /// <summary>
        /// 判断是否能抢古
        /// </summary>
        bool CheckRob()
        {
            if (this.good == null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 死亡, 包括斩杀
        /// </summary>
        public override void OnDeath()
        {
            // A ToEnd death counts as a finished steal, so the good is destroyed and a completion
            // message is broadcast. Any other death drops the good on the ground.
            if (_body.DeathInfo.Type == DeathType.ToEnd)
                //处理正常偷取逻辑
                StealComplete();
            else if (good != null)
            {
                //俘虏会掉落货物
                good.ShowOnGround(_body.LocalPos);
                good.Soldier = null;
            }
        }
        /// <summary>
        /// 偷取完成
        /// </summary>
        void StealComplete()
        {
            // There is nothing to complete when no good is carried or it is already destroyed.
            if (good == null || good.gameObject == null)
                return;
            // The message is broadcast before the good is destroyed.
            _world.Messenger.Broadcast(BattleWorldMsgID.NightRaid_StealComplete);
            Destroy(good.gameObject);
        }

        #region 任务队列回调

        /// <summary>
        /// 抢劫车队回调
        /// </summary>
        /// <param name="rob"></param>
        void RobFromCartCallback(NightRaid.RobGood rob)
        {
            callbackQueue.Add(rob);
        }

        /// <summary>
        /// 从地上获取货物回调
        /// </summary>
        void TakeFromGroundCallback(NightRaid.RobGood rob)
        {
            callbackQueue.Add(rob);
        }

        #endregion

        void Update()
        {
            if (this._body == null || this._body.IsDeath)
                return;

            // A new pass starts only when the previous one has released free.
            if (!free)
                return;

            //处理抢劫队列
            CoroutineHelper.Start(DealRobQueue());
        }


        IEnumerator DealRobQueue()
        {
            //身上有货物时不再抢劫
            if (good != null)
                yield break;

            // Set before the search so no overlapping pass can begin during the walk.
            free = false;

            NightRaid.RobGood rob = robQueue.Find(r => r.Finish == false);
            if (rob == null)
            {
                free = true;
                yield break;
            }

            // A request whose good has become unrobbable is closed without moving.
            if (rob.TargetGood != null && rob.TargetGood.CanRob == false)
            {
                rob.Log("[Rob]货物不可被偷取");
                free = true;
                rob.Finish = true;
                yield break;
            }
            rob.TargetPos = Vector3.zero;

            //得到目标位置
            if (rob.TargetCart != null)
            {
                Cart.CartPoint standPoint = rob.TargetCart.GetStandPoint(_body);
                rob.TargetPos = standPoint.transform.position;
            }
            else
            {
                if (rob.TargetGood == null || rob.TargetGood.gameObject == null)
                {
                    rob.Log("目标货物已消失");
                    free = true;
                    rob.Finish = true;
                    yield break;
                }
                rob.TargetPos = rob.TargetGood.transform.position;
            }

            //移动到该位置
            yield return MoveToPos(rob.TargetPos);

            // If the body dies during the walk, the request is closed and the pass ends.
            if (this._body == null || this._body.IsDeath)
            {
                free = true;
                rob.Finish = true;
                yield break;
            }

            rob.MoveToTarget = true;

            //执行抢劫死士逻辑
            if (rob.TargetCart != null)
            {
                // For a cart, NightRaidPart creates the good and calls RobEnd back. A ground good
                // is taken immediately.
                _world.Part<NightRaidPart>().CreateGood(_world.Terrain.transform, rob, RobEnd);
            }
            else
            {
                RobEnd(rob);
            }
        }

        void RobEnd(NightRaid.RobGood rob)
        {
            if (rob.TargetGood != null)
            {
                rob.Good = rob.TargetGood;

                if (rob.Good == null || rob.Good.gameObject == null || rob.Good.CanRob == false)
                {
                    rob.Log("[Rob]RobEnd,货物不可被偷取");
                    // After a failed take, the saved path is restored in its stored order with
                    // reversal off.
                    RefreshMove(false); //重定向，解决抢夺货物的soldier站位问题
                    rob.Finish = true;
                    free = true;
                    return;
                }

            }
            good = rob.Good;
            if (good != null && good.gameObject != null)
            {
                good.Soldier = _body;

                good.ShowOnSolderHead();
                AddBuffFromSoldier(_body);
            }

            // After a take that passes the check, the body returns to its road in reverse. For
            // example, if it was moving forward, TempPath is reversed in place and IsReverse
            // becomes true. If it was already reversed, the order is left as stored.
            RefreshMove(true);

            rob.Finish = true;
            free = true;
            //抢劫交付死士之后死士的目的地
            if (_body.moveComponent.NightStartPathpos == Vector3.zero)
            {
                // The night start position is set only while it is still the zero vector; for cart
                // requests the stand point is stored on the good with z forced to 0.
                if (rob.TargetCart != null)
                {
                    var standPoint = rob.TargetCart.GetStandPoint(_body).transform.position;
                    rob.Good.TargetCartStandPoint = new Vector3(standPoint.x, standPoint.y, 0);
                }
                _body.moveComponent.NightStartPathpos = rob.Good.TargetCartStandPoint;
            }
        }

        /// <summary>
        /// Restores TempPath as the body's path, reversing it first only when switching into
        /// reverse. The RefreshIsImprison flag is then raised.
        /// </summary>
        void RefreshMove(bool isReverse)
        {
            if (isReverse && !_body.moveComponent.IsReverse)
            {
                TempPath.Reverse();
            }
            ResetMovePath(TempPath, isReverse);

            // 重新计算阵型
            _body.RefreshIsImprison = true;
        }

        /// <summary>
        /// Copies the points into a fresh list, so later in-place edits to TempPath do not change
        /// the body's path. It then finds the index nearest the body's local position, searching
        /// from 0, and clears both end flags so movement resumes along the path.
        /// </summary>
        void ResetMovePath(List<Vector3> newPath, bool isReverse)
        {
            List<Vector3> tempPath = new List<Vector3>();

            newPath.ForEach(p => tempPath.Add(p));

            _body.TerrainPath = tempPath;

            var moveComponent = _body.moveComponent;
            pathIdx = SoldierBase.FindPathIndex(_body.TerrainPath, _body.LocalPos, 0);

            moveComponent.CurPathIdx = pathIdx;
            moveComponent.IsReverse = isReverse;
            moveComponent.IsMoveToEnd = false;
            moveComponent.IsMoveToPathEnd = false;
        }

        IEnumerator MoveToPos(Vector3 pos)
        {
            // The road path is saved only once, so later moves do not overwrite it with their
            // one-point paths.
            if (TempPath == null)
            {
                TempPath = new List<Vector3>();
                _body.TerrainPath.ForEach(p =>
                {
                    TempPath.Add(p);
                });
            }
            
            var mc = _body.moveComponent;

            // The path is replaced with the single target point, and the index is reset to it.
            _body.TerrainPath = new List<Vector3>() { pos };
            mc.CurPathIdx = 0;

            mc.SkillMove(pos);

            // Polls once per frame until the target matches the body's local position, or the body
            // is gone or dead.
            while (this._body != null && this._body.IsDeath == false && pos.Approximately(this._body.LocalPos) == false)
                yield return null;

            if (this._body == null || this._body.IsDeath)
                yield break;

            // On arrival the body is stopped, RefreshIsImprison is cleared and IsImprison is set,
            // which holds it in place while the take completes.
            mc.Stop("夜袭走到目标点", true);
            _body.RefreshIsImprison = false;

            _body.IsImprison = true;
        }

        /// <summary>
        /// 显示或隐藏货物
        /// </summary>
        public void ShowGood(bool isShow)
        {
            if (good == null)
                return;
            // Does nothing when no good is carried.
            good.gameObject.SetActive(isShow);
        }
    }
}
