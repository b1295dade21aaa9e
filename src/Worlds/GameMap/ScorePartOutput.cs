/*
 * Shows the score panel as a paged list of score configs, eight per page, marking the locked
 * entries. Score_OpenPanel shows the panel, rebuilds the page toggles, selects the first page and
 * registers a back-key handler. Score_ClosePanel or the back key hides the panel, unregisters that
 * handler and broadcasts MainUIMaskClose. Choosing a page fills the list from ScorePart's
 * SocreConfigs, so those configs must be loaded before the panel opens.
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
    public class ScorePartOutput : IPartOutput
    {
        public const int MAX_PAGE_COUNT = 8;
        private GameMapWorld _world;
        private ScorePartPanelComps _comps;

        private int _pageIdx;

        public ScorePartOutput(GameMapWorld world)
        {
            _world = world;
        }
        public void Dispose()
        {
            _world = null;
        }
        public void OnEnable()
        {
            if (_comps == null)
            {
                _comps = GameObject.Find("ScorePartPanel").GetComponent<ScorePartPanelComps>();
            }
            // The panel starts hidden on every enable until Score_OpenPanel arrives.
            _comps.gameObject.SetActive(false);

            addListener();
        }
        public void OnDisable()
        {
            removeListener();
        }
        private void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.Score_ClosePanel, onClosePanel, 0);
            _world.Messenger.Add(GameMapWorldMsgID.Score_OpenPanel, onOpenPanel, 0);
        }
        private void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.Score_ClosePanel, onClosePanel);
            _world.Messenger.Remove(GameMapWorldMsgID.Score_OpenPanel, onOpenPanel);
        }
        private void onOpenPanel(object obj)
        {
            _comps.PanelEffect.Show();
            resetPage();

            // The back-key handler exists only while the panel is open and is removed again in
            // onClosePanel.
            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, onBackKey, 10);

            AudioManagerSource.I.PlayAsync("SFX_UI_15");
        }
        private void onClosePanel(object obj)
        {
            _comps.PanelEffect.Hide();

            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, onBackKey);

            _world.Messenger.Broadcast(GameMapWorldMsgID.MainUIMaskClose);
        }
        private void onBackKey(object obj)
        {
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            onClosePanel(null);
        }

        public void LogicUpdate()
        {
        }

        private void resetList(int pageIdx)
        {
            List<ScoreName> unlocks = _world.MapData.UnlockScore;
            var configs = _world.Part<ScorePart>().SocreConfigs;
            var list = _comps.List;
            // cnt is the number of configs left after earlier pages, capped at eight; with 19
            // configs, page 0 gets 8 and page 2 gets 19 − 16 = 3.
            int cnt = configs.Length - pageIdx * MAX_PAGE_COUNT;
            cnt = cnt > MAX_PAGE_COUNT ? MAX_PAGE_COUNT : cnt;
            list.Foreach(cnt, (i, t) =>
            {
                // Slot i on page p shows config i + 8p.
                var conf = configs[i + pageIdx * MAX_PAGE_COUNT];
                bool bUnlock = unlocks.Contains(conf.ScoreID);
                t.GetChild(0).GetComponent<Image>().SetSpritePath("Worlds/GameMap/ScorePart/Sprite/" + conf.Icon + ".png");
                t.GetChild(2).GetComponent<Text>().text = MultiLanguage.ToCL(conf.Name);
                t.GetChild(3).GetComponent<Text>().text = MultiLanguage.ToCL(conf.Detail);

                // Child 4 is shown for entries whose ScoreID isn't in UnlockScore.
                t.GetChild(4).gameObject.SetActive(!bUnlock);
            });
        }
        private void resetPage()
        {
            // Page count is the ceiling of configs / 8: 19 gives 3 pages, and 0 gives no pages, so
            // no page is auto-selected.
            int pageCnt = Mathf.CeilToInt(_world.Part<ScorePart>().SocreConfigs.Length / (float)MAX_PAGE_COUNT);
            _comps.Page.Foreach(pageCnt, (i, t) =>
            {
                var toggle = t.GetComponent<Toggle>();
                t.GetChild(1).GetComponent<Text>().text = (i + 1).ToString();
                // Old handlers are cleared first so reopening the panel doesn't stack another
                // onClickPage on each toggle.
                toggle.onValueChanged.RemoveAllListeners();
                toggle.onValueChanged.AddListener(b =>
                {
                    if (b)
                    {
                        onClickPage(i);
                    }
                });
            });

            if (pageCnt > 0)
            {
                var toggle_0 = _comps.Page.GetChild(0).GetComponent<Toggle>();
                // Invoked explicitly because setting isOn to a value it already holds raises no
                // onValueChanged, and the list would stay unfilled.
                toggle_0.onValueChanged.Invoke(true);
                toggle_0.isOn = true;
            }
        }
        private void onClickPage(int i)
        {
            resetList(i);
        }
    }
}
