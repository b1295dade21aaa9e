/// <summary>
/// 夜袭技能英雄
/// </summary>

using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    /// <summary>
    /// Skill component for a unit that picks up goods. Goods entering the alert area become rob
    /// requests in robQueue. Update works through that queue one request at a time while the unit
    /// is free, and a good that has been carried for five seconds is passed on to StealGood.
    /// </summary>
    public class NightRaidHero : DirectedSkillComp
    {

        /// <summary>
        /// OnLevelChange assigns this alert's range and good-enter callback, so it must be set
        /// before the level is applied.
        /// </summary>
        [Header("夜袭警戒框")]
        public NightRaid.NightRaidAlertComponent alert;

        [Header("抢劫队列"), SerializeField]
        private List<NightRaid.RobGood> robQueue = new List<NightRaid.RobGood>();

        [Header("当前执行的操作"), SerializeField]
        private NightRaid.RobGood curRob = null;

        [Header("回调队列"), SerializeField]
        private List<NightRaid.RobGood> callbackQueue = new List<NightRaid.RobGood>();

        /// <summary>
        /// The good currently carried. While it is non-null, CheckRob refuses new requests and
        /// DealRobQueue returns at once.
        /// </summary>
        [Header("身上的货物"), SerializeField]
        private Good.GoodBase good = null;
        [Header("是否空闲"), SerializeField]
        private bool free = true;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            // Runs after the base setup, so the NightRaid attack type replaces whatever the base
            // assigned.
            this.Data.AttackType = SkillAttackType.NightRaid;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();

            // The alert radius follows the current level's skill range and is reapplied on every
            // level change.
            alert.Range = this.SkillConfig.Range;
            alert.OnGoodEnter = OnGoodEnter;
        }

        public override bool IsActive()
        {
            // The skill never reports itself active; its work is driven by the alert callback and
            // Update instead.
            return false;
        }

        void OnGoodEnter(Worlds.Battle.Good.GoodBase good)
        {
            StartCoroutine(TakeGoodFromGround(good));
        }

        NightRaid.RobGood Rob(Good.GoodBase targetGood, Cart.CartBase targetCart)
        {
            NightRaid.RobGood rob = new NightRaid.RobGood();
            // IDs come from a static counter that is incremented before use, so the first request
            // ever created gets 1 and IDs keep rising across all instances.
            rob.ID = ++NightRaid.RobGood.IncreaseID;
            rob.TargetGood = targetGood;
            rob.TargetCart = targetCart;

            robQueue.Add(rob);
            return rob;
        }

        IEnumerator TakeGoodFromGround(Good.GoodBase targetGood)
        {
            // Goods already carried by a soldier, or flagged as not robbable, are ignored.
            if (targetGood.Soldier != null || !targetGood.CanRob)
                yield break;

            // A unit that is already carrying a good takes no new request.
            if (!CheckRob())
                yield break;

            if (targetGood == null || targetGood.gameObject == null)
                yield break;

            Rob(targetGood, null);
        }

        bool CheckRob()
        {
            if (this.good == null)
                return true;
            else
                return false;
        }

        public override void OnDeath()
        {
            // On death a carried good is dropped at the body's local position and released from
            // the soldier.
            if (good != null)
            {
                good.ShowOnGround(_body.LocalPos);
                good.Soldier = null;
            }
        }

        IEnumerator StealComplete()
        {
            // Five seconds after pickup the good is handed to StealGood, unless it has been
            // destroyed in the meantime.
            yield return new WaitForSeconds(5f);
            if (good == null || good.gameObject == null)
                yield break;
            StealGood(good);
        }

        /// <summary>
        /// 暗夜英雄偷走货物
        /// </summary>
        void StealGood(Good.GoodBase good)
        {
            // A dead or missing body does not spawn the steal object.
            if (this._body == null || this._body.IsDeath)
                return;

            // Blocks on the async handle, so the prefab is instantiated within this call; its
            // StealGood component is then given the world, the good and the body.
            GameObject stealGood = Addressables.InstantiateAsync(@"NightRaidPart/NightAnima/ZhanYing.prefab").WaitForCompletion();
            stealGood.GetComponent<StealGood>().Init(_world, good, this._body);
            stealGood.transform.SetParent(this._body.transform);
            // The object is parented to the body and placed 100 units above it on y.
            stealGood.transform.position = new Vector3(this._body.transform.position.x, this._body.transform.position.y + 100, this._body.transform.position.z);
        }

        /// <summary>
        /// Runs every frame but starts a new queue pass only while the body is alive and the
        /// component is free.
        /// </summary>
        void Update()
        {
            if (this._body == null || this._body.IsDeath)
                return;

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

            // Marked busy before the search so later frames do not start overlapping passes; every
            // early exit below sets it back to true.
            free = false;

            NightRaid.RobGood rob = robQueue.Find(r => r.Finish == false);
            if (rob == null)
            {
                free = true;
                yield break;
            }

            // A request whose good has become unrobbable is closed without any further action.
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
                // A cart target uses the stand point the cart assigns to this body; a ground
                // target uses the good's own position.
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

            if (this._body == null || this._body.IsDeath)
            {
                free = true;
                rob.Finish = true;
                yield break;
            }

            // This class does not move the body; the request is marked as reached straight away.
            rob.MoveToTarget = true;

            if (rob.TargetCart != null)
            {
                // For a cart, NightRaidPart creates the good and calls RobEnd back later. A ground
                // good goes to RobEnd immediately.
                _world.Part<NightRaidPart>().CreateGood(_world.Terrain.transform, rob, RobEnd);
            }
            else
            {
                RobEnd(rob);
            }
        }

        /// <summary>
        /// For ground requests the target itself becomes the carried good after a recheck that it
        /// still exists and can be robbed. For cart requests, rob.Good is used as it stands when
        /// the callback runs.
        /// </summary>
        void RobEnd(NightRaid.RobGood rob)
        {
            if (rob.TargetGood != null)
            {
                rob.Good = rob.TargetGood;
                if (rob.Good == null || rob.Good.gameObject == null || rob.Good.CanRob == false)
                {
                    rob.Log("[Rob]RobEnd,货物不可被偷取");
                    rob.Finish = true;
                    free = true;
                    return;
                }
            }

            good = rob.Good;
            if (good != null && good.gameObject != null)
            {
                // Attaches the good to this body, shows it over the head, applies the skill buff
                // to the body itself and starts the five-second StealComplete timer.
                good.Soldier = _body;

                good.ShowOnSolderHead();
                AddBuffFromSoldier(_body);

                CoroutineHelper.Start(StealComplete());
            }

            rob.Finish = true;
            free = true;
            //抢劫交付死士之后死士的目的地
            if (_body.moveComponent.NightStartPathpos == Vector3.zero)
            {
                if (rob.TargetCart != null)
                {
                    Vector3 standPoint = rob.TargetCart.GetStandPoint(_body).transform.position;
                    rob.Good.TargetCartStandPoint = new Vector3(standPoint.x, standPoint.y, 0);
                }
                _body.moveComponent.NightStartPathpos = rob.Good.TargetCartStandPoint;
            }
        }

        /// <summary>
        /// 显示或隐藏货物
        /// </summary>
        public void ShowGood(bool isShow)
        {
            // Does nothing when no good is carried.
            if (good == null)
                return;
            good.gameObject.SetActive(isShow);
        }
    }
}
