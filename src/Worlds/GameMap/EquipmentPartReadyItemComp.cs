/*
 * Each ready slot on the equipment panel stands for one loadout position: the index field is its
 * position in MapData.Equipment, and waresType is the ware shown there. A click acts according to
 * the shared EquipmentPart.equipFlag: it equips the selected ware, unloads the slot, or only
 * views. The click then writes and saves the loadout where needed and broadcasts
 * Equip_Select_Ready so the panel output can update selection.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.UI;
namespace Worlds.GameMap
{
    /// <summary>
    /// 存放装备图标
    /// </summary>
    public class EquipmentPartReadyItemComp : MonoBehaviour
    {
        /// <summary>
        /// 物品存储
        /// </summary>
        public WaresType waresType;

        [SerializeField] private GameObject gSelect;
        [SerializeField] private Image Icon;
        private GameMapWorld _world;
        public int index;

        /// <summary>
        /// The world and the click listener are taken on every enable, and the listener is removed
        /// in OnDisable, so the two stay paired across show and hide.
        /// </summary>
        private void OnEnable()
        {
            _world = WorldBase.Current as GameMapWorld;
            GetComponent<Button>().onClick.AddListener(onClick);
        }


        /// <summary>
        /// 预装备点击
        /// </summary>
        private void onClick()
        {
            
            // The previous ware is kept so that an unload still reports which ware left the slot.
            var lastWaresType = waresType;
            if(EquipmentPart.equipFlag == (int)EquipmentPart.EquipState.UnLoad)
            {
                waresType = null;
                UnLoad();
            }
            else if (EquipmentPart.equipFlag == (int)EquipmentPart.EquipState.Equip)
            {
                waresType = EquipmentPart.currWareType;
                Equip();
            }
            // The highlight stays only in viewing mode; equip and unload clear it.
            gSelect.SetActive(EquipmentPart.equipFlag == (int)EquipmentPart.EquipState.View);
            _world.Messenger.Broadcast(GameMapWorldMsgID.Equip_Select_Ready, waresType != null? waresType: lastWaresType);

        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(bool isUnLoad = true)
        {
            // Used when the equip button arms the slots, making each slot clickable and
            // highlighted.
            GetComponent<Button>().interactable = isUnLoad;
            gSelect.SetActive(isUnLoad);
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(int waresId, int index)
        {
            // The index parameter shadows the field. It is the grid index stored on the WaresType,
            // while the field index keeps naming the loadout position. A waresId of 0 or less only
            // disables the button and leaves waresType and the icon as they were.
            GetComponent<Button>().interactable = waresId > 0;
            if (waresId > 0)
            {
                waresType = new WaresType(GlobalConfig.WaresConfigs[waresId], index);
                Icon.gameObject.SetActive(true);
                Icon.SetSpritePath("ArtResources/Icons/" + GlobalConfig.WaresConfigs[waresId].Icon + ".png");
            }
            gSelect.SetActive(false);
        }
       
        /// <summary>
        /// 装备
        /// </summary>
        private void Equip()
        {
            Icon.gameObject.SetActive(true);
            Icon.SetSpritePath("ArtResources/Icons/" + waresType.ware.Icon + ".png");
            gSelect.SetActive(false);
            // Writes the ware id into this slot's loadout position and saves immediately.
            _world.MapData.Equipment[index] = waresType.ware.WareId;
            GameRecordDatas.Save();
        }
        /// <summary>
        /// 选中
        /// </summary>
        public void YesSelect()
        {
            EquipmentPart.equipFlag = (int)EquipmentPart.EquipState.View;
            gSelect.SetActive(true);
        }
        /// <summary>
        /// 取消选中
        /// </summary>
        public void NotSelect()
        {
            // Icon and clickability follow whether the slot holds a ware, so an empty slot cannot
            // be clicked until Init(true) arms it.
            Icon.gameObject.SetActive(waresType != null);
            GetComponent<Button>().interactable = waresType != null;
            EquipmentPart.equipFlag = (int)EquipmentPart.EquipState.View;
            gSelect.SetActive(false);
        }
        /// <summary>
        /// 移除
        /// </summary>
        public void UnLoad()
        {
            Icon.gameObject.SetActive(false);
            gSelect.SetActive(false);
            // Writes the default value, which for int ids is 0, the value Init(int, int) treats as
            // an empty slot.
            _world.MapData.Equipment[index] = default;
            GameRecordDatas.Save();
        }

        private void OnDisable()
        {
            GetComponent<Button>().onClick.RemoveListener(onClick);
        }

    }
}
