/*
 * Wires the cart panel's controls to world messages. The two close buttons broadcast close
 * messages, the left button moves the scrollbar back by a fixed step, and the right button or a
 * CartPanel_Tip message shows a tip text for two seconds. The panel components are found by name
 * on the first enable and then cached. Listeners are added on enable and removed on disable.
 */
using System.Collections;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;

namespace Worlds.GameMap {
    public class CartPartInput: IPartInput {
        GameMapWorld _world;
        CartPartPanelComps _comps;
        /// <summary>
        /// Step taken off the scrollbar on each left click; it stays 0 unless there are more than
        /// three cart configs.
        /// </summary>
        float value;
        public CartPartInput(GameMapWorld world)
        {
            _world = world;
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            if (_comps == null) {
                _comps = GameObject.Find("CartPanel").GetComponent<CartPartPanelComps>();
            }
            if (GlobalConfig.CartConfigs.Count > 3) {
                // The integer division happens before the cast, so CeilToInt has nothing to round:
                // with 7 configs, 7/3 = 2 and value = 1/2 = 0.5.
                value = 1.0f / Mathf.CeilToInt((float)(GlobalConfig.CartConfigs.Count/3));
            }

            addListener();
        }


        public void OnDisable() {
            removeListener();
        }

        void addListener() {
            _comps.Close.onClick.AddListener(onClickClose);
            _comps.ViewClose.onClick.AddListener(onClickVieClose);
            _comps.BtnL.onClick.AddListener(onClickTipsL);
            _comps.BtnR.onClick.AddListener(onClickTipsR);
            _comps.Scrollbar.onValueChanged.AddListener(onValueChange);
            _world.Messenger.Add(GameMapWorldMsgID.CartPanel_Tip, onTipShow);
        }

        void removeListener() {
            _comps.Close.onClick.RemoveListener(onClickClose);
            _comps.ViewClose.onClick.RemoveListener(onClickVieClose);
            _comps.BtnL.onClick.RemoveListener(onClickTipsL);
            _comps.BtnR.onClick.RemoveListener(onClickTipsR);
            _comps.Scrollbar.onValueChanged.RemoveListener(onValueChange);
            _world.Messenger.Remove(GameMapWorldMsgID.CartPanel_Tip, onTipShow);
        }


        void onTipShow(object obj) {
            // The payload must be a string, or the cast throws; the coroutine runs through
            // CoroutineHelper because this class is not a MonoBehaviour.
            CoroutineHelper.Start(playTips((string)obj));
        }

        void onValueChange(float arg0) {
        }


        void onClickTipsL()
        {
            if (_comps.Scrollbar.value < 0) {
                return;
            }
            _comps.Scrollbar.value-=value;

        }

        void onClickTipsR()
        {
            // Shows the localized text for key 4013 through the same timed tip as the message
            // path.
            CoroutineHelper.Start(playTips(MultiLanguage.ToCL((4013).ToString())));
        }

        void onClickVieClose()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.CloseViewCartPanel, null);
        }

        void onClickClose() {
            _world.Messenger.Broadcast(GameMapWorldMsgID.CloseCartPanel, null);
        }

        public void LogicUpdate()
        {
        }

        /// <summary>
        /// Both arrow buttons are disabled while the tip is visible, so an arrow click cannot start
        /// a second tip; they are re-enabled when it hides after 2 seconds.
        /// </summary>
        IEnumerator playTips(string strText) {
            _comps.BtnL.enabled = false;
            _comps.BtnR.enabled = false;
            _comps.tTip.text = strText;
            _comps.tTip.gameObject.SetActive(true);
            yield return new WaitForSeconds(2.0f);
            _comps.tTip.gameObject.SetActive(false);
            _comps.BtnL.enabled = true;
            _comps.BtnR.enabled = true;
        }
    }
}
