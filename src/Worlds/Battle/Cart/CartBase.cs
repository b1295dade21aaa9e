/*
 * Manages a cart's soldier slots. Init spawns guard soldiers at the guard points, two always and a
 * third with a battle talent, and GetStandPoint hands out stand points in rotation. Swapping
 * guards takes two clicks: an occupied GuardPoint calls AddEvent, which records it as the source
 * and subscribes every point's Sync to cartEvent. The second click raises the event through
 * EventShow, and RemoveEvent unsubscribes. Update cancels a pending selection on a right click, or
 * on a left click that hits no GuardPoint.
 */
using EVLARO.Core;
using EVLARO.Play;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Worlds.Battle.Cart
{
    public class CartBase : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("站位点")]
        public List<CartPoint> Points = new List<CartPoint>();

        [Header("护卫站位点")]
        public List<GuardPoint> GuardPoints = new List<GuardPoint>();

        public BattleWorld _world;

        private bool _selectSoldier;

        public GuardPoint guardPoint;

        public bool SelectSoldier
        {
            get
            {
                return this._selectSoldier;
            }
            set
            {
                _selectSoldier = value;
            }
        }

        private GameObject _OutLine;

        public void Init()
        {
            _world = WorldBase.Current as BattleWorld;
            // Points are given no soldier here; the creation below fills them. GuardPoints
            // therefore needs at least two entries, and three when AddThirdlyHuWei is set.
            for (int i = 0; i < GuardPoints.Count; i++)
            {
                GuardPoints[i].Init(this, null);
            }
            for (int i = 0; i < 2; i++)
            {
                // GuardConfigs is keyed from 1: slots 0 and 1 use configs 1 and 2, and slot 2 uses
                // config 3.
                string type = GlobalConfig.GuardConfigs[i + 1].CreateName;
                GuardPoints[i].Soldier = createSoldier(type, _world.Terrain.transform, GuardPoints[i].transform.position);
            }
            if (_world.BattleTalentConfig.AddThirdlyHuWei)
            {
                string type = GlobalConfig.GuardConfigs[3].CreateName;
                GuardPoints[2].Soldier = createSoldier(type, _world.Terrain.transform, GuardPoints[2].transform.position);
            }
        }

        int StandIndex = 0;
        /// <summary>
        /// Ignores the soldier and cycles through Points. With three points, successive calls
        /// return 0, 1, 2, 0, and so on. An empty Points list makes the modulo throw.
        /// </summary>
        public CartPoint GetStandPoint(SoldierBase soldier)
        {
            int index = StandIndex % Points.Count;
            StandIndex++;
            return Points[index];
        }

        private CartEvent cartEvent;

        /// <summary>
        /// RemoveEvent must run before the next AddEvent; otherwise each Sync is subscribed twice
        /// and runs twice per EventShow.
        /// </summary>
        public void AddEvent(GuardPoint _cartPoint)
        {
            guardPoint = _cartPoint;
            for (int i = 0; i < GuardPoints.Count; i++)
            {
                if (_cartPoint == GuardPoints[i])
                {
                    GuardPoints[i].Here.SetActive(true);
                }
                else
                {
                    GuardPoints[i].canMove.SetActive(true);
                }
                GuardPoints[i].Common.SetActive(false);

                cartEvent += GuardPoints[i].Sync;
            }
        }

        public void RemoveEvent()
        {
            guardPoint = null;
            for (int i = 0; i < GuardPoints.Count; i++)
            {
                cartEvent -= GuardPoints[i].Sync;
            }
        }

        /// <summary>
        /// Calls every subscribed Sync with the clicked point. It is valid only between AddEvent
        /// and RemoveEvent, because an empty cartEvent is null and invoking it throws.
        /// </summary>
        public void EventShow(GuardPoint _cartPoint)
        {
            cartEvent(_cartPoint);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
        }


        public void OnPointerEnter(PointerEventData eventData)
        {
            Debug.Log("描边");
            if(_OutLine != null)
            {
                _OutLine.SetActive(true);
            }
        }
        private async void CreateOutLine()
        {
            string towerOutline = null;
            var env = await UnityEngine.AddressableAssets.Addressables.InstantiateAsync("Worlds/Battle/TowerManage/TowerOutline/" + towerOutline + ".prefab",
                transform, false, true).Task;
            _OutLine = env;
            _OutLine.transform.position = transform.position;
            _OutLine.name = towerOutline;
            _OutLine.SetActive(false);
            _OutLine.AddComponent<TowerChildRenderOrderComp>().Order = TowerChildRenderOrder.Outline;
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            if (_OutLine != null)
            {
                _OutLine.SetActive(false);
            }
            Debug.Log("关闭描边");
        }

        /// <summary>
        /// 创建士兵
        /// </summary>
        private SoldierBase createSoldier(string soldierType, Transform transform, Vector3 pos, bool AutoSkillLogicRun = true, bool AutoAlert = true)
        {
            // Builds a soldier from its SoldierConfigs entry and places it idle and facing down at
            // pos. Its one-point path ends where it stands, and it is announced with
            // Soldier_Create.
            SoldierConfig config = GlobalConfig.SoldierConfigs[soldierType];

            // Here transform is the parameter (the terrain at the call sites), not this cart.
            SoldierBase soldier = SoldierBase.Create(transform.parent);
            var endPos = pos;

            soldier.TerrainPath = new List<Vector3>() { endPos };

            soldier.transform.SetParent(transform);
            soldier.LocalPos = pos;
            soldier.AnimState = SoldierAnimState.Idle;
            soldier.Rotate = SpineAnimUtil.V2R(Vector3.down);
            soldier.MoveEndOffset = Vector3.zero;
            soldier.AutoSkillLogicRun = true;
            soldier.AutoAlert = AutoAlert;
            soldier.ResetConfig(config, true);

            soldier.transform.eulerAngles = Vector3.zero;

            _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, soldier);

            return soldier;
        }

        public void CancelSelect()
        {
            for (int i = 0; i < GuardPoints.Count; i++)
            {
                GuardPoints[i].CancelSelect();
            }
        }

        private void Update()
        {
            if (SelectSoldier)
            {
                if (Input.GetMouseButtonDown(1))
                {
                    CancelSelect();
                }
                else if (Input.GetMouseButtonDown(0) && SelectSoldier)
                {
                    // A left click counts as inside when any raycast result carries a GuardPoint,
                    // leaving the click to that point's own handler.
                    List<RaycastResult> rl = CanvasHelper.GetRaycastResults();
                    bool value = rl.Exists(r => r.gameObject.GetComponent<GuardPoint>() != null);
                    if (!value)
                    {
                        CancelSelect();
                    }
                }
            }
        }
    }
}
