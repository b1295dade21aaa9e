/*
 * A selectable entry in the camp-map list. Init sets it up from a map config and the world: it can
 * be clicked only once the world's map data holds a scene whose SceneID equals config.UnLock, and
 * it shows a marker while that unlock is still listed as new. Locked entries show localized text
 * 253 and the "UnLock" sprite. Turning the toggle on broadcasts ClickMapItem_Camp with this
 * entry's config. Any toggle change clears the new-unlock marker and saves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EVLARO.Core;

namespace Worlds.GameMap
{
    public class CampItemComp : MonoBehaviour
    {
        [SerializeField]
        private Toggle _btn;
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private Text _unLock;
        [SerializeField]
        private GameObject _point;

        private CampMapConfig campMapConfig;

        private GameMapWorld _world;

        private void Awake()
        {
            // This replaces the serialized reference with the Toggle on this same object, so the
            // Toggle must sit on this GameObject.
            _btn = GetComponent<Toggle>();
            _btn.onValueChanged.AddListener(onValueChanged);
        }

        private void onValueChanged(bool arg0)
        {
            if(arg0)
            {
                _world.Messenger.Broadcast(GameMapWorldMsgID.ClickMapItem_Camp, this.campMapConfig);
            }
            // This runs when the toggle turns off as well as on, so any interaction clears this
            // map's new-unlock entry and saves the record once.
            if(_world != null && _world.MapData.NewUnlockCampMap.Contains(campMapConfig.UnLock))
            {
                _point.SetActive(false);
                _world.MapData.NewUnlockCampMap.Remove(campMapConfig.UnLock);
                GameRecordDatas.Save();
            }
        }

        public void Init(CampMapConfig config, GameMapWorld world, bool isOn)
        {
            this._world = world;
            this.campMapConfig = config;
            if (!_world.MapData.MapSceneDatas.Exists(s => s.SceneID == config.UnLock))
            {
                _btn.interactable = false;
            }
            else
            {
                _btn.interactable = true;
            }
            _point.SetActive(_world.MapData.NewUnlockCampMap.Contains(config.UnLock));
            // The "*" in localized text 253 is replaced by DisplayUnLock. A null DisplayUnLock
            // becomes an empty string.
            _unLock.text = MultiLanguage.ToCL(253.ToString()).Replace("*", config.DisplayUnLock ?? "");
            _unLock.gameObject.SetActive(!_btn.interactable);
            // Setting isOn raises onValueChanged when the state changes. _world and campMapConfig
            // are assigned above so the handler can use them.
            _btn.isOn = isOn;
            AddressablesHelper.SetSpritePath(_icon, "Worlds/GameMap/CampPart/Sprite/" + (_btn.interactable ? config.Icon : "UnLock") + ".png");
        }
    }
}
