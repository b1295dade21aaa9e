/*
 * Drives the equipment panel. On the open message it builds a paged grid of every configured ware,
 * with unlocked wares first and locked ones after, and marks which wares fill the ready slots of
 * the saved loadout. A click on a grid item arrives as Equip_View and fills the preview. The equip
 * and remove buttons set the shared EquipmentPart.equipFlag mode, and a ready slot's click reports
 * back through Equip_Select_Ready, which updates selection according to that mode. OnEnable must
 * run before any message can reach the panel, and OnDisable must run before Dispose, because
 * unhooking needs _world.
 */
using EVLARO.Core;
using EVLARO.Play;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace Worlds.GameMap
{
    public class EquipmentPartOutput : IPartOutput
    {
        private GameMapWorld _world;

        /// <summary>
        /// GameObject.Find only finds active objects, so the panel must be active in the scene when
        /// this runs; it is hidden right after. The cancel button is wired once here rather than in
        /// OnEnable, so it stays hooked across enable cycles.
        /// </summary>
        public EquipmentPartOutput(GameMapWorld world)
        {
            _world = world;
            _comps = GameObject.Find("EquipmentPartPanel").GetComponent<EquipmentPartComps>();
            _comps.gameObject.SetActive(false);
            _comps.btnCanelRSelect.onClick.AddListener(OnBackItem);
        }
        #region Core
        public void Dispose()
        {
            // Only drops the world reference and removes no listeners, so OnDisable has to run
            // first while _world is still set.
            _world = null;
        }
        public void OnEnable()
        {
            addListener();
        }
        public void OnDisable()
        {
            removeListener();
        }

        /// <summary>
        /// Each message is added here and removed in removeListener with the same delegate; the two
        /// lists must stay matched or a handler keeps firing after disable.
        /// </summary>
        private void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.OpenEquipPanel, OnOpenEquipPanel);
            _world.Messenger.Add(GameMapWorldMsgID.CloseEquipPanel, OnCloseEquipPanel);
            _world.Messenger.Add(GameMapWorldMsgID.Equip_View, OnEquip_View);
            _world.Messenger.Add(GameMapWorldMsgID.BtnEquip, OnBtnEquip);
            _world.Messenger.Add(GameMapWorldMsgID.BtnEquipRemove, OnBtnEquipRemove);
            _world.Messenger.Add(GameMapWorldMsgID.Equip_Select_Ready, OnEquip_Select_Ready);
        }
        private void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.OpenEquipPanel, OnOpenEquipPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.CloseEquipPanel, OnCloseEquipPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.Equip_View, OnEquip_View);
            _world.Messenger.Remove(GameMapWorldMsgID.BtnEquip, OnBtnEquip);
            _world.Messenger.Remove(GameMapWorldMsgID.BtnEquipRemove, OnBtnEquipRemove);
            _world.Messenger.Remove(GameMapWorldMsgID.Equip_Select_Ready, OnEquip_Select_Ready);
        }
        #endregion Core

        #region Content
        /// <summary>
        /// 最大每页数量 
        /// </summary>
        public const int MAX_COUNT = 16;

        private EquipmentPartComps _comps;

        /// <summary>
        /// 已经解锁的物品
        /// </summary>
        private int[] wares; // waresId

        /// <summary>
        /// 已经解锁的物品List临时存储
        /// </summary>
        private List<int> waresList;

        /// <summary>
        /// 所有未解锁的物品
        /// </summary>
        private int[] lockWares;

        /// <summary>
        /// 物品横条数量
        /// </summary>
        private int itemCount;

        /// <summary>
        /// 当前页 -1 未打开
        /// </summary>
        private int currPage;
        /// <summary>
        /// The grid is rebuilt on every open, so newly unlocked wares and the current loadout show
        /// up. The back-key handler, with order 10, is present only while the panel is open.
        /// </summary>
        private void OnOpenEquipPanel(object obj)
        {
            _comps.PanelEffect.Show();

            InitEquipList();
            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, OnBackKey, 10);
        }
        private void OnCloseEquipPanel(object obj)
        {
            // Called with no argument, so the default -1 clears every new-ware marker and saves.
            ClearNewTag();

            _comps.PanelEffect.Hide();
            _world.Messenger.Broadcast(GameMapWorldMsgID.FixEquipPoint, null);
            // Removing the panel's back-key handler returns Escape to the world's default handling
            // once the panel is closed.
            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, OnBackKey);
            _world.Messenger.Broadcast(GameMapWorldMsgID.MainUIMaskClose, null);
        }
        private void OnBackKey(object obj)
        {
            // Aborts the current OnBackKey broadcast, then closes the panel the same way the close
            // message does.
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            OnCloseEquipPanel(null);
        }

        /// <summary>
        /// 取消选中
        /// </summary>
        private void OnBackItem()
        {
            CancelRSelect();
            // Mode 3 is viewing: in this mode a ready-slot click only reports that slot's ware,
            // without equipping or unloading.
            EquipmentPart.equipFlag = 3;
        }

        #region 初始化目录

        /// <summary>
        /// Unlock state comes from the saved record at _world.RecordDataIndex. A ware counts as
        /// unlocked when its score entry's key is in the record's UnlockScore and that entry names
        /// a positive WareId.
        /// </summary>
        private void InitEquipList()
        {
            waresList = new List<int>();
            // lockWares is indexed by grid position, so entries below wares.Length stay 0 and
            // locked ids start right after the unlocked ones.
            lockWares = new int[38];

            GameRecordData data = GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex];

            // 获取已解锁物品
            foreach (var score in GlobalConfig.ScoreConfigs)
            {
                if (data.UnlockScore.Contains(score.Key) && score.Value.WareId > 0)
                {
                    waresList.Add(score.Value.WareId);
                }
            }
            wares = waresList.ToArray();
            // With 3 unlocked wares, the first locked ware is stored at lockWares[3], which
            // matches grid slot 3.
            int index = 0;
            foreach (var ware in GlobalConfig.WaresConfigs)
            {
                if (!wares.Contains(ware.Value.WareId))
                {
                    lockWares[wares.Length + index] = ware.Value.WareId;
                    index++;
                }
            }

            // 计算页数
            itemCount = Mathf.CeilToInt(GlobalConfig.WaresConfigs.Count * 1f / MAX_COUNT);
            // One page is made per 16 configured wares, rounded up. For example, 20 wares give
            // ceil(1.25) = 2 pages, and the scrollbar gets one step per page.
            _comps.HorizontalScroll.numberOfSteps = itemCount;

            // Page i, slot j maps to grid index k = i * 16 + j, so page 1, slot 4 is k = 20.
            _comps.ItemRowsContent.Foreach(itemCount, (i, t) =>
            {
                t.Foreach<EquipmentPartItemComp>(MAX_COUNT, (j, comp) =>
                {
                    int k = i * MAX_COUNT + j;
                    // Slot k shows the unlocked ware wares[k] while k is below the unlocked count.
                    // Otherwise it shows the locked ware lockWares[k], or null for a slot past the
                    // end of lockWares.
                    WaresConfig c = wares.Length > k && GlobalConfig.WaresConfigs.ContainsKey(wares[k]) ? GlobalConfig.WaresConfigs[wares[k]] : lockWares.Length > k ? GlobalConfig.WaresConfigs[lockWares[k]] : null;
                    // The arguments are the ware (or null), whether the slot is the first on its
                    // page, its grid index, and whether the ware is unlocked.
                    comp.Init(c, j == 0, k, c != null ? wares.Contains(c.WareId) : false);
                    // If the slot's ware sits in loadout position n, ready slot n receives that
                    // ware with grid index k. The remove button and Equip_Select_Ready later use
                    // that index to find the grid item and its page.
                    for (int n = 0; n < _world.MapData.Equipment.Length; n++)
                    {
                        if (c == null) break;
                        if (_world.MapData.Equipment[n] == c.WareId)
                        {
                            _comps.ReadyEquip.GetChild(n).GetComponent<EquipmentPartReadyItemComp>().Init(c.WareId, k);
                            break;
                        }
                    }
                });
            });
            // Each page toggle shows its 1-based number. Old listeners are cleared first because
            // this runs on every open and the same toggles are reused.
            _comps.Pages.Foreach(itemCount, (i, t) =>
            {
                var tog = t.GetComponent<Toggle>();
                t.GetChild(1).GetComponent<Text>().text = (i + 1).ToString();
                tog.onValueChanged.RemoveAllListeners();
                tog.onValueChanged.AddListener((b) => { if (b) OnClickPage(i); });
            });
            // Reset to -1 so that ResetList's same-page check does not skip the first-page call
            // below.
            currPage = -1;
            // 初始化第一页
            if (itemCount > 0)
            {
                // onValueChanged is invoked by hand because setting isOn to true fires nothing
                // when the toggle is already on, which would leave page 0 unrefreshed after a
                // reopen.
                _comps.Pages.GetChild(0).GetComponent<Toggle>().onValueChanged.Invoke(true);
                _comps.Pages.GetChild(0).GetComponent<Toggle>().isOn = true;
            }

        }

        /// <summary>
        /// 点击切换按钮
        /// </summary>
        /// <param name="i"></param>
        private void OnClickPage(int i)
        {
            ResetList(i);
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        /// <param name="pageIdx"></param>
        private void ResetList(int pageIdx)
        {
            // Ignores a repeat of the current page. Because currPage is set before isOn is
            // assigned below, the toggle listener's call back into this method returns here.
            if (currPage == pageIdx) return;
            currPage = pageIdx;
            // 移动
            float value = 1f / (itemCount - 1);
            _comps.HorizontalScroll.value = pageIdx * value;
            // 更新第一个Item的信息
            _comps.ItemRowsContent.GetChild(pageIdx).GetComponentsInChildren<EquipmentPartItemComp>()[0].SelectState(true);
            // 更新页数
            _comps.Pages.GetChild(pageIdx).GetComponent<Toggle>().isOn = true;
        }
        #endregion 初始化目录

        /// <summary>
        /// 预览物品
        /// </summary>
        /// <param name="obj">WaresType</param>
        private void OnEquip_View(object obj)
        {
            // Any preview puts the panel back into viewing mode. The payload's WaresType becomes
            // currWareType, the selection that the equip and remove buttons act on.
            EquipmentPart.equipFlag = 3;
            WaresType wares = obj as WaresType;
      
            if (!_comps.Icon.gameObject.activeSelf)
            {
                _comps.Icon.gameObject.SetActive(true);
            }
            _comps.Name.text = wares.ware.Name.ToCL();
            _comps.Content.text = wares.ware.ContentText.ToCL();
            _comps.Desc.text = wares.ware.Desc.ToCL();
            // The icon path is the ware's Icon name under ArtResources/Icons with a .png
            // extension.
            _comps.Icon.SetSpritePath("ArtResources/Icons/" + wares.ware.Icon + ".png");
            EquipmentPart.currWareType = wares;


            // 已装备状态
            CancelRSelect();
            // Ready-slot highlights are cleared first, then the slot holding this ware, if there
            // is one, is highlighted.
            RSelectState(wares.ware.WareId);

            // Only one of equip or remove shows, depending on whether the ware is in the saved
            // loadout.
            _comps.btnEquip.gameObject.SetActive(!_world.MapData.Equipment.Contains(wares.ware.WareId));
            _comps.btnRemove.gameObject.SetActive(_world.MapData.Equipment.Contains(wares.ware.WareId));

            // 未解锁状态
            if (!this.wares.Contains(wares.ware.WareId))
            {
                // A locked ware replaces the name with the localized locked label, shows its
                // unlock hint and hides the equip button.
                _comps.Name.text = "未解锁".ToCL();
                _comps.Lock.text = wares.ware.UnLock.ToCL();
                _comps.btnEquip.gameObject.SetActive(false);
                _comps.Lock.gameObject.SetActive(true);
            }
            else
            {
                _comps.Lock.gameObject.SetActive(false);
            }

            // Viewing a ware clears that ware's new marker.
            ClearNewTag(wares.ware.WareId);
        }

        /// <summary>
        /// 装备
        /// </summary>
        private void OnBtnEquip(object obj)
        {
            if (EquipmentPart.currWareType == null) // 没有选中物品不可以装备
            {
                return;
            }
            // Mode 1 arms every ready slot: each becomes clickable and highlighted, and the next
            // slot click stores currWareType there.
            EquipmentPart.equipFlag = 1;
            foreach (var item in _comps.ReadyEquip.GetComponentsInChildren<EquipmentPartReadyItemComp>())
            {
                item.Init(true);
            }
        }
        /// <summary>
        /// 卸载
        /// </summary>
        private void OnBtnEquipRemove(object obj)
        {
            if (EquipmentPart.currWareType == null) // 没有选中物品不可以卸载
            {
                return;
            }
            // Mode 2, then finds the ready slot whose ware has the same grid index as the
            // selection. That slot is emptied and unloaded from the saved loadout, and the removal
            // cleanup runs directly with the old ware, as if the slot had been clicked.
            EquipmentPart.equipFlag = 2;
            foreach (var item in _comps.ReadyEquip.GetComponentsInChildren<EquipmentPartReadyItemComp>())
            {
                if (item.waresType != null && item.waresType.Index == EquipmentPart.currWareType.Index)
                {
                    WaresType lastWaresType = item.waresType;
                    item.waresType = null;
                    item.UnLoad();
                    OnEquip_Select_Ready(lastWaresType);
                    break;
                }
            }
        }
        /// <summary>
        /// 点击预装备
        /// </summary>
        /// <param name="obj">上次点击的物品类型</param>
        private void OnEquip_Select_Ready(object obj)
        {
            // 移除调过来的只需要切换页 而切换页会执行onclickpage那里刷新列表 刷新列表会点击第一个Item 就相当于聚焦之前的了
            // 添加点击直接使用当前物品Item即可
            WaresType lastWaresType = obj as WaresType;
            // A click that reports no ware, such as an empty slot clicked in viewing mode, changes
            // nothing.
            if (lastWaresType == null) return;
            // The page holding the ware: grid index 20 lies on page 20 / 16 = 1.
            int i = Mathf.FloorToInt(lastWaresType.Index / MAX_COUNT);
            switch (EquipmentPart.equipFlag)
            {
                case 1: // 装备 

                    // After an equip, the grid highlight and the slot highlights are cleared;
                    // CancelRSelect also returns the mode to viewing.
                    ItemLSelectState(lastWaresType.Index, false);
                    CancelRSelect();
                    break;
                case 2: // 移除

                    // After a removal, the preview is emptied and the selection is dropped, so the
                    // equip and remove buttons do nothing until another ware is picked.
                    ItemLSelectState(lastWaresType.Index, false);
                    _comps.Name.text = "";
                    _comps.Content.text = "";
                    _comps.Desc.text = "";
                    _comps.Icon.gameObject.SetActive(false);
                    _comps.btnEquip.gameObject.SetActive(false);
                    EquipmentPart.currWareType = null;
                    CancelRSelect();
                    EquipmentPart.equipFlag = 3;
                    break;
                case 3: // 查看
                    // Clicking a filled slot in viewing mode jumps to the ware's page and
                    // highlights both its grid item and its slot.
                    ResetList(i);
                    ItemLSelectState(lastWaresType.Index, true);
                    RSelectState(lastWaresType.ware.WareId);

                    break;
            }
        }
        /// <summary>
        /// 物品items的选中状态
        /// </summary>
        private void ItemLSelectState(int index, bool state = false)
        {
            // Only the item whose grid index matches gets the given state; every other item is
            // deselected.
            foreach (var item in _comps.ItemRowsContent.GetComponentsInChildren<EquipmentPartItemComp>())
            {
                if (item.index == index)
                    item.SelectState(state);
                else
                    item.SelectState(false);
            }
        }

        /// <summary>
        /// 准备装备状态
        /// </summary>
        private void CancelRSelect()
        {
            // NotSelect also sets each slot's icon and clickability by whether it holds a ware,
            // and puts the mode back to viewing.
            foreach (var item in _comps.ReadyEquip.GetComponentsInChildren<EquipmentPartReadyItemComp>())
            {
                item.NotSelect();
            }
        }

        /// <summary>
        /// 设置准备装备的选中状态
        /// </summary>
        private void RSelectState(int wareId)
        {
            // The ware's position in the saved loadout. It is -1 when the ware is not equipped,
            // and then the slot highlights are left unchanged.
            int eqIndex = (int)_world.MapData.Equipment.IndexOf(wareId);
            if (eqIndex > -1)
            {
                foreach (var item in _comps.ReadyEquip.GetComponentsInChildren<EquipmentPartReadyItemComp>())
                {
                    // A slot is highlighted when it holds a ware and its loadout position matches;
                    // YesSelect also sets viewing mode.
                    if (item.waresType != null && item.index == eqIndex)
                        item.YesSelect();
                    else item.NotSelect();
                }
            }
        }

        /// <summary>
        /// Despite its name, index is a ware id. A positive id found in NewEquipments is removed
        /// and saved, the default -1 clears the whole set and saves, and 0 does nothing.
        /// </summary>
        private void ClearNewTag(int index = -1)
        {
            if (_world.MapData.NewEquipments.Contains(index) && index > 0)
            {
                _world.MapData.NewEquipments.Remove(index);
                GameRecordDatas.Save();
            }
            if (index < 0)
            {
                _world.MapData.NewEquipments.Clear();
                GameRecordDatas.Save();
            }
        }

        #endregion Content
        public void LogicUpdate()
        {
        }


    }
}
