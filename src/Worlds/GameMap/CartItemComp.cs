/*
 * One entry in the cart list. Init stores the config and world, hides Upgrade, loads the icon for
 * the cart level, shows the cost and then syncs the state. StateSync shows "Used" for the cart
 * level currently in the map data and "Use" for the others. Use checks whether the stars cover the
 * cost, trims the guard selection when needed, stores the new level and saves. View only
 * broadcasts the config for display.
 */
using System;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Worlds.GameMap
{
    public class CartItemComp : MonoBehaviour
    {
        public Button Upgrade;
        public Button View;
        public Button Use;
        public Text tCast;
        public GameObject gCast;
        public GameObject Used;
        public GameObject Bg;
        public Image Icon;
        private GameMapWorld _world;
        private CartConfig _Config;

        public void Init(CartConfig config, GameMapWorld world)
        {
            _Config = config;
            this._world = world;
            Upgrade.gameObject.SetActive(false);
            // For example, CartLevel 2 loads "ArtResources/Cart/Cart_1_2.png".
            AddressablesHelper.SetSpritePath(Icon, $"ArtResources/Cart/Cart_1_{config.CartLevel}.png");
            tCast.text = config.Cost.ToString();
            RestUI();
            StateSync();
        }

        private void RestUI()
        {
            
        }

        private void OnEnable()
        {
            // Listeners follow the object's activation. Init must have run before a click, because
            // both handlers read _world and _Config.
            View.onClick.AddListener(onView);
            Use.onClick.AddListener(onUse);   
        }

        private void OnDisable()
        {
            View.onClick.RemoveListener(onView);
            Use.onClick.RemoveListener(onUse);   
        }

        public void StateSync()
        {
            if (_world.MapData.CartLevel == _Config.CartLevel)
            {
                Used.gameObject.SetActive(true);
                Use.gameObject.SetActive(false);
                gCast.gameObject.SetActive(false);
                Bg.gameObject.SetActive(false);
            }
            else
            {
                Used.gameObject.SetActive(false);
                Use.gameObject.SetActive(true);
                gCast.gameObject.SetActive(true);
                Bg.gameObject.SetActive(true);
            }
            // This check runs after the branch above, so a free cart never shows a cost. Its Use
            // button is moved to where Used sits.
            if (_Config.Cost == 0)
            {
                gCast.gameObject.SetActive(false);
                Use.transform.localPosition = Used.transform.localPosition;
            }
        }

        private void onUpgrade()
        {
            
        }

        private void onView()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.CartPanel_View, _Config);
        }

        private bool CanCost()
        {
            if (GlobalConfig.CartConfigs[_Config.CartLevel].Cost == 0)
            {
                return true;
            }
            // The stars count the surplus plus the cost of the current cart. For example, surplus
            // 3 plus current cost 5 covers a target cost of 7, because 8 ≥ 7.
            if (_world.MapData.GetSurplusStar(_world.Part<TalentPart>()) + 
                GlobalConfig.CartConfigs[_world.MapData.CartLevel].Cost >= 
                GlobalConfig.CartConfigs[_Config.CartLevel].Cost)
            {
                return true;
            }

            return false;
        }

        private void onUse()
        {
            if (CanCost())
            {
                // If more guards are selected than the new cart allows, the selection is cleared
                // after showing tip 4027, and guard selection is requested for this cart.
                if (_world.MapData.GuardId.Count > GlobalConfig.CartConfigs[_Config.CartLevel].GuardCount)
                {
                    _world.Messenger.Broadcast(GameMapWorldMsgID.CartPanel_Tip, MultiLanguage.ToCL((4027).ToString()));
                    _world.MapData.GuardId.Clear();
                    _world.Messenger.Broadcast(GameMapWorldMsgID.GuardPanel_Select, _Config);
                }
                _world.MapData.CartLevel = _Config.CartLevel;
                GameRecordDatas.Save();
                // Before this broadcast, the cart level is stored and saved.
                _world.Messenger.Broadcast(GameMapWorldMsgID.CartToTalent_Close);
            }
            else
            {
                Debug.Log("星数不够");
                _world.Messenger.Broadcast(GameMapWorldMsgID.CartPanel_Tip, MultiLanguage.ToCL((4012).ToString()));
            }
            // Sent whether or not the purchase succeeded.
            _world.Messenger.Broadcast(GameMapWorldMsgID.CartPanel_Select, _Config);
        }
    }
}
