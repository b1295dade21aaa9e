/*
 * Handles the guard panel's buttons and its tip display. Its close buttons send broadcasts that
 * GuardPartOutput acts on, the left button steps the card scrollbar, and messages sent on
 * GuardPanel_Tip are shown as a timed tip. On construction it gives a save that has never set up
 * guards two default selections.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;

namespace Worlds.GameMap
{
    public class GuardPartInput : IPartInput
    {
        GameMapWorld _world;
        GuardPartPanelComps  _comps;
        float value;
        public GuardPartInput(GameMapWorld world)
        {
            _world = world;
            // A save that has never stored a guard setup gets guards 1 and 2 if its list is empty.
            // GuardSave is then set and the records are saved, so this runs once per save.
            // GameRecordDatas.RecordDatas must already be loaded.
            if (_world.MapData.GuardSave == false)
            {
                if (_world.MapData.GuardId.Count == 0)
                {
                    _world.MapData.GuardId.Add(1);
                    _world.MapData.GuardId.Add(2);
                }
                _world.MapData.GuardSave = true;
                GameRecordDatas.Save();
            }
        }
        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            if (_comps == null)
            {
                _comps = GameObject.Find("GuardPanel").GetComponent<GuardPartPanelComps>();
            }
            // Scroll step for one page of three cards: 7 guards give ceil(7/3) = 3 pages and a
            // step of 1/3. With 3 or fewer guards the step stays 0.
            if (GlobalConfig.GuardConfigs.Count > 3)
            {
                value = 1f / Mathf.CeilToInt(GlobalConfig.GuardConfigs.Count / 3f);
            }
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }

        private void addListener()
        {
            _comps.Close.onClick.AddListener(onClickClose);
            _comps.ViewClose.onClick.AddListener(onClickVieClose);
            _comps.BtnL.onClick.AddListener(onClickTipsL);
            _comps.BtnR.onClick.AddListener(onClickTipsR);
            _comps.Scrollbar.onValueChanged.AddListener(onValueChange);

            _world.Messenger.Add(GameMapWorldMsgID.GuardPanel_Tip, onTipShow);
        }

        private void onTipShow(object obj)
        {
            CoroutineHelper.Start(playTips((string)obj));
        }

        private void removeListener()
        {
            _comps.Close.onClick.RemoveListener(onClickClose);
            _comps.ViewClose.onClick.RemoveListener(onClickVieClose);
            _comps.BtnL.onClick.RemoveListener(onClickTipsL);
            _comps.BtnR.onClick.RemoveListener(onClickTipsR);
            _comps.Scrollbar.onValueChanged.RemoveListener(onValueChange);
            _world.Messenger.Remove(GameMapWorldMsgID.GuardPanel_Tip, onTipShow);
        }

        private void onValueChange(float arg0)
        {
        }

        private void onClickTipsL()
        {
            _comps.Scrollbar.value -= value;
        }

        /// <summary>
        /// The right button shows a fixed localized tip rather than scrolling.
        /// </summary>
        private void onClickTipsR()
        {
            CoroutineHelper.Start(playTips(MultiLanguage.ToCL("4014")));
        }

        private void onClickVieClose()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.CloseViewGuardPanel, null);
        }

        private void onClickClose()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.CloseGuardPanel, null);
        }

        public void LogicUpdate()
        {
        }

        /// <summary>
        /// Both arrow buttons are disabled while the tip is shown for 2 seconds and re-enabled
        /// afterwards.
        /// </summary>
        System.Collections.IEnumerator playTips(string tipDetail)
        {
            _comps.BtnL.enabled = false;
            _comps.BtnR.enabled = false;
            _comps.Tip.GetComponent<UnityEngine.UI.Text>().text = tipDetail;
            _comps.Tip.SetActive(true);
            yield return new WaitForSeconds(2.0f);
            _comps.Tip.SetActive(false);
            _comps.BtnL.enabled = true;
            _comps.BtnR.enabled = true;
        }
    }
}
