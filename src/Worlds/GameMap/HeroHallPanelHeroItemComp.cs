/*
 * Shows one hero as a toggle row in the hero hall. Awake locks the row, and OnEnable takes the
 * current world and subscribes to HeroHall_Select. Init then fills the row from a HeroConfig and
 * unlocks it, so Init relies on OnEnable having already set _world. Turning the toggle on
 * broadcasts HeroHall_View with the config. Any toggle change clears this hero's new-unlock mark.
 */
using System.Collections.Generic;
using System.Linq;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class HeroHallPanelHeroItemComp : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
    {
        private HeroConfig _config;
        
        [SerializeField]
        private GameObject gSelect;
        [SerializeField]
        private GameObject gLock;

        [SerializeField]
        private Image HeroIcon;

        [SerializeField]
        private GameObject gMouseEnter;
        
        [SerializeField]
        private GameObject gDoit;
        [SerializeField]
        private GameObject gPoint;
        private GameMapWorld _world;

        void OnEnable()
        {
            _world = WorldBase.Current as GameMapWorld;
            _world.Messenger.Add(GameMapWorldMsgID.HeroHall_Select,onHeroHall_Select);
        }
        // Awake, not Start: the panel is hidden as soon as it loads, so Start would only come
        // after the first Init and lock the row again.
        private void Awake()
        {
            GetComponent<Toggle>().interactable = false;
            GetComponent<Toggle>().isOn = false;
            gLock.SetActive(true);
        }

        void onValueChanged(bool arg0)
        {
            if (arg0)
            {
                _world.Messenger.Broadcast(GameMapWorldMsgID.HeroHall_View, _config);
            }

            gSelect.SetActive(GetComponent<Toggle>().isOn);

            if (_world.MapData.NewUnlockHero.Contains(_config.UnLock))
            {
                gPoint.SetActive(false);
                // Removing the entry and saving means later Init calls no longer show the
                // new-unlock dot for this hero.
                _world.MapData.NewUnlockHero.Remove(_config.UnLock);
                GameRecordDatas.Save();
            }
        }
        public void Init(HeroConfig config, bool isOn)
        {
            _config = config;
            // gDoit marks the row whose SoldierType equals the current hero, and gPoint shows
            // while the hero's UnLock value is listed as newly unlocked.
            gDoit.SetActive(_world.MapData.CurrentHero == _config.SoldierType);
            gPoint.SetActive( _world.MapData.NewUnlockHero.Contains(_config.UnLock));
            gLock.SetActive(false);
            transform.GetChild(0).GetComponent<Image>().SetSpritePath("ArtResources/Icons/"+config.Icon+".png");

            GetComponent<Toggle>().interactable = true;
            // isOn is set before the listener is attached, so the initial value neither fires
            // onValueChanged nor broadcasts HeroHall_View.
            GetComponent<Toggle>().isOn = isOn;
            gSelect.SetActive(GetComponent<Toggle>().isOn);
            GetComponent<Toggle>().onValueChanged.AddListener(onValueChanged);

            // The icon is full colour only when a scene whose SceneID equals the hero's UnLock
            // exists in the map data; otherwise it is grey.
            if (_world.MapData.MapSceneDatas.Exists(s=>s.SceneID == config.UnLock))
            {
                transform.GetChild(0).GetComponent<Image>().color = Color.white;
            }
            else
            {
                transform.GetChild(0).GetComponent<Image>().color = Color.gray;
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            gMouseEnter.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            gMouseEnter.SetActive(false);
        }

        private void OnDisable()
        {
            GetComponent<Toggle>().onValueChanged.RemoveListener(onValueChanged);
            _world.Messenger.Remove(GameMapWorldMsgID.HeroHall_Select,onHeroHall_Select);
        }

        private void onHeroHall_Select(object obj)
        {
            if (_config == null)
                return;
            
            gDoit.SetActive(_world.MapData.CurrentHero == _config.SoldierType);
            // Hides the dot on the row without touching NewUnlockHero.
            gPoint.SetActive(false);
        }
    }
}
