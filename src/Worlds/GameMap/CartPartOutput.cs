/*
 * Drives what the cart panel shows. On enable it hides the panel and fills its content area with
 * one item per entry in GlobalConfig.CartConfigs, each cloned from the CardItem template. Open and
 * close messages show or hide the panel through PanelEffect, and view messages toggle the detail
 * view. Each open registers a back-key handler, passing 11 for the panel and 12 for the detail
 * view, and the matching close removes it. A back-key handler calls Abort on OnBackKey before it
 * closes.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;

namespace Worlds.GameMap {
    public class CartPartOutput: IPartOutput {
        GameMapWorld _world;
        CartPartPanelComps _comps;
        int type;
        public CartPartOutput(GameMapWorld world)
        {
            _world = world;
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable() {
            if (_comps == null) {
                _comps = GameObject.Find("CartPanel").GetComponent<CartPartPanelComps>();
            }
            _comps.gameObject.SetActive(false);

            // CartConfigs is enumerated as key/value pairs; each value initializes a clone that is
            // parented under content and then activated.
            foreach (var info in GlobalConfig.CartConfigs) {
                var comp = GameObject.Instantiate(_comps.CardItem, _comps.content.transform).GetComponent<CartItemComp>();
                comp.Init(info.Value, _world);
                comp.gameObject.SetActive(true);
            }

            addListener();
        }

        public void OnDisable() {
            removeListener();
        }

        void addListener() {
            _world.Messenger.Add(GameMapWorldMsgID.OpenCartPanel, onOpenCartPanel);
            _world.Messenger.Add(GameMapWorldMsgID.CloseCartPanel, onCloseCartPanel);
            _world.Messenger.Add(GameMapWorldMsgID.CloseViewCartPanel, onCloseViewCartPanel);
            _world.Messenger.Add(GameMapWorldMsgID.CartPanel_View, onViewCartPanel);
            _world.Messenger.Add(GameMapWorldMsgID.CartPanel_Select, SyncCartSelect);
        }

        void removeListener() {
            _world.Messenger.Remove(GameMapWorldMsgID.OpenCartPanel, onOpenCartPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.CloseCartPanel, onCloseCartPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.CloseViewCartPanel, onCloseViewCartPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.CartPanel_View, onViewCartPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.CartPanel_Select, SyncCartSelect);
        }

        void onCloseViewCartPanel(object obj) {
            _comps.gView.SetActive(false);
            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, onViewBackKey);
        }

        void onViewCartPanel(object obj) {
            // The payload must be a CartConfig, or the cast throws.
            var info = (CartConfig)obj;
            _comps.gView.SetActive(true);
            _comps.gView.GetComponent<CartViewComp>().Init(info);
            // The back-key handler is registered only while the detail view is open;
            // onCloseViewCartPanel removes it on every close path.
            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, onViewBackKey, 12);
        }

        void onCloseCartPanel(object obj) {
            _comps.PanelEffect.Hide();
            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, onBackKey);
        }

        void onOpenCartPanel(object obj) {
            _comps.PanelEffect.Show();
            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, onBackKey,11);
        }

        /// <summary>
        /// Every item under content re-syncs its state, not only the one that was selected.
        /// </summary>
        void SyncCartSelect(object obj) {
            var comps = _comps.content.GetComponentsInChildren<CartItemComp>();
            foreach (var comp in comps) {
                comp.StateSync();
            }
        }

        /// <summary>
        /// Registered only while the panel is open, and passes a null payload because the close
        /// handler ignores it.
        /// </summary>
        void onBackKey(object obj) {
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            onCloseCartPanel(null);
        }

        void onViewBackKey(object obj) {
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            onCloseViewCartPanel(null);
        }

        public void LogicUpdate()
        {
        }
    }
}
