/*
 * One guard slot on a cart. It holds the soldier stationed there, switches its markers (Common,
 * CanMove, Here) and swaps soldiers through the cart's selection event. A first click on an
 * occupied slot starts a selection. The next click on any slot raises Sync on every slot, and the
 * slot whose PosId matches the clicked one performs the swap.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Worlds.Battle.Cart
{
    public class GuardPoint : MonoBehaviour, IPointerClickHandler
    {
        public SoldierBase Soldier = null;

        [SerializeField]
        private int PosId = 0;

        private CartBase cartBase;

        public GameObject canMove;

        public GameObject Here;

        public GameObject Common;

        public GameObject Select;

        private BattleWorld _world;

        public void Init(CartBase cart, SoldierBase soldier)
        {
            this.cartBase = cart;
            if(soldier != null)
            {
                this.Soldier = soldier;
            }
            this._world = cart._world;
        }

        /// <summary>
        /// Finds the markers by child name under Select, replacing any references set in the
        /// inspector. All three names must exist, or the SetActive calls below fail.
        /// </summary>
        private void Start()
        {
            Select.transform.position = transform.position;
            foreach (Transform rt in Select.GetComponentsInChildren<Transform>())
            {
                if (rt.name == "CanMove")
                {
                    canMove = rt.gameObject;
                    continue;
                }
                if (rt.name == "Common")
                {
                    Common = rt.gameObject;
                    continue;
                }

                if (rt.name == "Here")
                {
                    Here = rt.gameObject;
                    continue;
                }
            }
            canMove.SetActive(false);
            Here.SetActive(false);
            Common.SetActive(true);
        }

        /// <summary>
        /// Runs on the clicked target slot, with cartBase.guardPoint as the source. For an occupied
        /// target, the two soldiers trade places and each is moved to the other's position. For an
        /// empty target, the source's soldier moves here and the source becomes empty.
        /// </summary>
        public void SetSoldier()
        {
            if(Soldier != null)
            {
                var guardSoldier = cartBase.guardPoint.Soldier;
                var guardPos = cartBase.guardPoint.transform.position;

                cartBase.guardPoint.Soldier = Soldier;
                MoveTo(cartBase.guardPoint.Soldier, guardPos);

                Soldier = guardSoldier;
            }
            else
            {
                Soldier = cartBase.guardPoint.Soldier;
                cartBase.guardPoint.Soldier = null;
            }
            MoveTo(Soldier, transform.position);
        }

        void MoveTo(SoldierBase _body, Vector3 EndPos)
        {
            _body.moveComponent.ForciblyMove(EndPos);
        }

        /// <summary>
        /// Clicking the source slot again as the target also goes through Sync and swaps the
        /// soldier with itself.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (cartBase.SelectSoldier)
            {
                cartBase.EventShow(this);
                cartBase.RemoveEvent();
                cartBase.SelectSoldier = false;
            }
            else
            {
                // An empty slot cannot start a selection.
                if (Soldier == null)
                {
                    return;
                }
                cartBase.AddEvent(this);
                cartBase.SelectSoldier = true;

                Here.SetActive(true);

                _world.Messenger.Broadcast(BattleWorldMsgID.SoldierInfo_ShowSoldier, Soldier);
            }
        }

        /// <summary>
        /// Every subscribed slot resets its markers to Common, whether or not it took part in the
        /// swap.
        /// </summary>
        public void Sync(GuardPoint cartPoint)
        {
            if (cartPoint.PosId == PosId)
            {
                //替换士兵
                SetSoldier();
            }
            Here.SetActive(false);
            canMove.SetActive(false);
            Common.SetActive(true);

        }

        /// <summary>
        /// Clears the cart's selection and this slot's markers; CartBase calls this on every slot.
        /// </summary>
        public void CancelSelect()
        {
            cartBase.RemoveEvent();
            cartBase.SelectSoldier = false;
            Here.SetActive(false);
            canMove.SetActive(false);
            Common.SetActive(true);
        }

    }
}
