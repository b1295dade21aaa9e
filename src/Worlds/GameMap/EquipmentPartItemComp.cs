/*
 * One equipment cell of the equipment panel, plus WaresType, which pairs a WaresConfig with the
 * cell's index for messages. Init fills the cell, or for a null config hides all its children and
 * marks the cell empty. Turning the toggle on then broadcasts Equip_View with a new WaresType.
 * gDoit shows when the ware is in MapData.Equipment. gNew shows when the ware is in NewEquipments
 * and the cell is not selected. SelectState also clears the ware's new mark and saves the records.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using EVLARO.Core;
using EVLARO.Play;
using UnityEngine.Serialization;
using System.Linq;

namespace Worlds.GameMap
{
    public class WaresType
    {
        public WaresConfig ware;
        public int Index;

        public WaresType(WaresConfig wre, int index)
        {
            ware = wre;
            Index = index;
        }
    }
    public class EquipmentPartItemComp : MonoBehaviour
    {
        public WaresConfig _config;
        [SerializeField] private GameObject gSelect;
        [SerializeField] Image Icon;
        [SerializeField] private GameObject gDoit;
        [SerializeField] private GameObject gNew;
        [SerializeField] private GameObject gLock;
        
        private GameMapWorld _world;
        public int index;
        private WaresType waresType;

        private void OnEnable()
        {
            // _world is read from WorldBase.Current each time the object is enabled, and Init,
            // SelectState and the toggle handler all use it.
            _world = WorldBase.Current as GameMapWorld;
        }

        private void Start()
        {
            GetComponent<Toggle>().onValueChanged.AddListener(onValueChanged);
        }

        private void onValueChanged(bool arg0)
        {
            // Empty cells, set up by Init(null), ignore toggle changes.
            if (_config == null)
            {
                return;
            }
            if (arg0)
            {
                
                waresType = new WaresType(_config,index);
                _world.Messenger.Broadcast(GameMapWorldMsgID.Equip_View, waresType);
            }
            // Runs when the toggle turns on and when it turns off, keeping gSelect and the new
            // badge in step with the toggle.
            gSelect.SetActive(GetComponent<Toggle>().isOn);
            gNew.SetActive(!GetComponent<Toggle>().isOn&&_world.MapData.NewEquipments.Contains(_config.WareId));
        }

        public void Init(WaresConfig config,bool isOn,int idx,bool isLock)
        {
            if (config==null)
            {
                // A null config hides every child and clears index and _config, leaving the cell
                // empty.
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(false);
                }
                index = 0;
                _config = null;
                return;
            }

            index = idx;
            _config = config;
            AddressablesHelper.SetSpritePath(Icon, "ArtResources/Icons/" + config.Icon + ".png");
            GetComponent<Toggle>().isOn = isOn;
            gSelect.SetActive(isOn);
            gDoit.SetActive(_world.MapData.Equipment.Contains(config.WareId));
            gNew.SetActive(!isOn&&_world.MapData.NewEquipments.Contains(config.WareId));
            // The lock badge is shown when isLock is false.
            gLock.SetActive(!isLock);
        }

        public void SelectState(bool isChoose)
        {
            if (_config == null)
            {
                return;
            }
            GetComponent<Toggle>().isOn = isChoose;
            gSelect.SetActive(isChoose);
            // Selecting or deselecting through SelectState always hides the new badge, whatever
            // NewEquipments held.
            gNew.SetActive(false);
            gDoit.SetActive(_world.MapData.Equipment.Contains(_config.WareId));
            // GameRecordDatas is saved only when a new mark was actually removed, so selecting a
            // ware already seen writes nothing.
            if (_world.MapData.NewEquipments.Contains(_config.WareId))
            {
                _world.MapData.NewEquipments.Remove(_config.WareId);
                GameRecordDatas.Save();
            }
        }
        
        private void OnDestroy()
        {
            (GetComponent<Toggle>().onValueChanged).RemoveListener(onValueChanged);
        }
    }
}
