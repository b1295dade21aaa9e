/*
 * Drives the encyclopedia panel on the game map in response to world messenger messages. On its
 * first enable it finds the scene's EncyclopediaPartPanel components and fills the tower tab, a
 * grid of tower types by levels. The soldier tab is split into pages. When a tower or soldier item
 * is toggled on, it broadcasts Book_SelectTower or Book_SelectSoldier, and the handlers here fill
 * the detail view from GlobalConfig and the world's MapData. Opening the panel registers a
 * back-key handler and closing removes it, so the two calls pair up. OnEnable must run before any
 * handler, since _comps is set there.
 */
using EVLARO.Core;
using EVLARO.Play;

using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class EncyclopediaPartOutput : IPartOutput
    {
        /// <summary>
        /// Number of soldiers per page of the soldier grid; both the page count and each page's
        /// slice of configs come from it.
        /// </summary>
        public const int MAX_COUNT = 20;
        private GameMapWorld _world;
        /// <summary>
        /// Set once on the first OnEnable and kept after that; null means OnEnable has never run.
        /// </summary>
        private EncyclopediaPartPanelComps _comps;
        /// <summary>
        /// Zero-based soldier page now shown; reset to 0 whenever the page list is rebuilt.
        /// </summary>
        private int _pageIdx;

        public EncyclopediaPartOutput(GameMapWorld world)
        {
            _world = world;
        }

        #region interface
        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            // The panel is looked up and the tower tab filled only on the first enable; later
            // enables just hide the panel and register the listeners again.
            bool first = _comps == null;
            if (first)
            {
                _comps = GameObject.Find("EncyclopediaPartPanel").GetComponent<EncyclopediaPartPanelComps>();
            }
            // The panel starts hidden; onOpenBookPanel shows it through PanelEffect.
            _comps.gameObject.SetActive(false);
            addListener();
            if (first)
            {
                // Fills the tower tab once so it has content before the panel is first opened.
                onBook_ShowTowerPanel(null);
            }
        }
        public void OnDisable()
        {
            // Removes the six handlers added by addListener; the back-key handler is added and
            // removed by the open and close handlers instead.
            removeListener();
        }
        #endregion

        #region listener
        private void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.OpenBookPanel, onOpenBookPanel);
            _world.Messenger.Add(GameMapWorldMsgID.CloseBookPanel, onCloseBookPanel);
            _world.Messenger.Add(GameMapWorldMsgID.Book_ShowSoldierPanel, onBook_ShowSoldierPanel);
            _world.Messenger.Add(GameMapWorldMsgID.Book_ShowTowerPanel, onBook_ShowTowerPanel);
            _world.Messenger.Add(GameMapWorldMsgID.Book_SelectTower, onBook_SelectTower);
            _world.Messenger.Add(GameMapWorldMsgID.Book_SelectSoldier, onBook_SelectSoldier);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.OpenBookPanel, onOpenBookPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.CloseBookPanel, onCloseBookPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.Book_ShowSoldierPanel, onBook_ShowSoldierPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.Book_ShowTowerPanel, onBook_ShowTowerPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.Book_SelectTower, onBook_SelectTower);
            _world.Messenger.Remove(GameMapWorldMsgID.Book_SelectSoldier, onBook_SelectSoldier);
        }
        #endregion

        #region function
        private void onBook_SelectSoldier(object obj)
        {
            // The map's current difficulty is used as the index into the battle config's BaseHP
            // below.
            int dif = _world.MapData.Difficulty;
            EncyclopediaSoldierConfig config = obj as EncyclopediaSoldierConfig;
            _comps.SoldierPanel.Name.text = MultiLanguage.ToCL(config.Name);
            _comps.SoldierPanel.Name.GetComponent<LanguageContentParentSize>()?.OnLanguageChanged();
            AddressablesHelper.SetSpritePath(_comps.SoldierPanel.Icon, "ArtResources/Icons/" + config.SummaryIcon + ".png");
            _comps.SoldierPanel.Info.text = MultiLanguage.ToCL(config.SummaryText);
            // If there is no battle config for this SoldierType, only the name, icon and summary
            // are updated, and the stat and remark fields keep what the previous selection wrote.
            if (!GlobalConfig.SoldierConfigs.ContainsKey(config.SoldierType))
            {
                Debug.LogWarning("无士兵配置:" + config.SoldierType);
                return;
            }
            _comps.SoldierPanel.RemarkBox.SetActive(!string.IsNullOrEmpty(config.Remark));
            _comps.SoldierPanel.RemarkText.text = MultiLanguage.ToCL(config.Remark);
            Battle.SoldierConfig soldierConfig = GlobalConfig.SoldierConfigs[config.SoldierType];
            // BaseHP needs an entry for every difficulty value MapData can hold.
            _comps.SoldierPanel.HP.text = soldierConfig.BaseHP[dif].ToString();
            // A zero NearPower shows the language text keyed by 14 instead of a range; for
            // example, NearPower (10, 20) shows "10-20".
            _comps.SoldierPanel.Power.text = soldierConfig.NearPower != Vector2.zero ?
                string.Format("{0}-{1}", soldierConfig.NearPower.x, soldierConfig.NearPower.y) : MultiLanguage.ToCL(14.ToString());
            // Resistance goes into the Magic field or the Armor field depending on ResistanceType,
            // and the other field gets the key-14 text.
            _comps.SoldierPanel.Magic.text = (soldierConfig.ResistanceType == Battle.ResistanceType.Magic) ?
                MultiLanguage.ToCL(EncyclopediaPart.ArmorName(soldierConfig.Resistance)) : MultiLanguage.ToCL(14.ToString());
            _comps.SoldierPanel.Armor.text = (soldierConfig.ResistanceType == Battle.ResistanceType.Physics) ?
                MultiLanguage.ToCL(EncyclopediaPart.ArmorName(soldierConfig.Resistance)) : MultiLanguage.ToCL(14.ToString());
            _comps.SoldierPanel.Kill.text = string.Format("{0}{1}", soldierConfig.CoreAttack, MultiLanguage.ToCL(32.ToString()));
            _comps.SoldierPanel.Velocity.text = MultiLanguage.ToCL(EncyclopediaPart.VelocityName(soldierConfig.BaseVelocity));
        }

        /// <summary>
        /// Each entry of config.Fields has the form "code:content". The code picks a child of
        /// Fields by name, and the content goes into that child's second Text.
        /// </summary>
        private void onBook_SelectTower(object obj)
        {
            Battle.TowerConfig config = obj as Battle.TowerConfig;
            _comps.TowerPanel.Name.text = MultiLanguage.ToCL(config.Name);
            _comps.TowerPanel.Name.GetComponent<LanguageContentParentSize>()?.OnLanguageChanged();
            AddressablesHelper.SetSpritePath(_comps.TowerPanel.Icon, "ArtResources/Icons/" + config.Icon3 + ".png");
            _comps.TowerPanel.Info.text = MultiLanguage.ToCL(config.Summary);
            // Runs with a count of zero before the loop, which then activates only the fields this
            // tower lists.
            _comps.TowerPanel.Fields.Foreach(0, (System.Action<int, Transform>)null);
            foreach (string attrTpl in config.Fields)
            {
                string[] spl = attrTpl.Split(':');
                // Taking spl[1] requires every field entry to contain a colon.
                string path = null; string content = spl[1];
                // Codes 1 to 3 show the content as is, and 4 to 6 treat it as a language key. Code
                // 7 appends the key-217 text, so "7:1.5" shows "1.5" followed by that text.
                switch (spl[0])
                {
                    case "1": path = "hp"; break;
                    case "2": path = "magic"; break;
                    case "3": path = "physics"; break;
                    case "4": path = "speed"; content = MultiLanguage.ToCL(content); break;
                    case "5": path = "range"; content = MultiLanguage.ToCL(content); break;
                    case "6": path = "armor"; content = MultiLanguage.ToCL(content); break;
                    case "7": path = "cd"; content += MultiLanguage.ToCL(217.ToString()); break;
                }
                Transform tf = _comps.TowerPanel.Fields.Find(path);
                tf.GetChild(1).GetComponent<Text>().text = content;
                tf.gameObject.SetActive(true);
            }
            // SkillBox is hidden when the tower has no skill list; each skill entry is
            // "icon:languageKey".
            _comps.TowerPanel.SkillBox.SetActive(config.Skills != null);
            _comps.TowerPanel.Skills.Foreach<string>(config.Skills, (t, s) =>
            {
                string[] spl = s.Split(':');
                AddressablesHelper.SetSpritePath(t.GetChild(0).GetComponent<Image>(), "ArtResources/Icons/" + spl[0] + ".png");
                t.GetChild(1).GetComponent<Text>().text = MultiLanguage.ToCL(spl[1]);
            });
        }

        private void onBook_ShowTowerPanel(object obj)
        {
            // Row i of TowersList holds TowerType i+1 and column j holds level j+1, found by
            // search; for example, row 0 column 2 gets the config with TowerType 1 and Level 3.
            _comps.TowerPanel.TowersList.Foreach(4, (i, t) =>
            {
                Battle.TowerType towerType = (Battle.TowerType)(i + 1);
                t.Foreach<EncyclopediaTowerItemComp>(5, (j, comp) =>
                {
                    Battle.TowerConfig config = System.Array.Find(GlobalConfig.TowerConfigs,
                            (c) => c.TowerType == towerType && c.Level == j + 1);
                    comp.Init(config);
                });
            });
            // The listener is invoked directly before isOn is set, so the first tower's selection
            // still runs when that toggle is already on and setting isOn raises no change.
            _comps.TowerPanel.TowersList.GetChild(0).GetChild(0).GetComponent<Toggle>().onValueChanged.Invoke(true);
            _comps.TowerPanel.TowersList.GetChild(0).GetChild(0).GetComponent<Toggle>().isOn = true;
            // The switch for the tab now shown is made non-interactable and the other switch is
            // enabled.
            _comps.SwitchList.GetChild(0).GetComponent<Toggle>().interactable = false;
            _comps.SwitchList.GetChild(1).GetComponent<Toggle>().interactable = true;
        }

        private void onBook_ShowSoldierPanel(object obj)
        {
            _comps.SwitchList.GetChild(0).GetComponent<Toggle>().interactable = true;
            _comps.SwitchList.GetChild(1).GetComponent<Toggle>().interactable = false;
            // Rebuilding the page list resets _pageIdx to 0, so the grid below starts on the first
            // page.
            initPageList();
            resetSoldierGrid(_comps.SoldierPanel.Grids, GlobalConfig.EncyclopediaSoldierConfigs, _pageIdx);
        }

        private void initPageList()
        {
            _pageIdx = 0;
            // The page count is rounded up; for example, 45 soldier configs at 20 per page give 3
            // pages.
            int count = Mathf.CeilToInt(GlobalConfig.EncyclopediaSoldierConfigs.Length / (float)MAX_COUNT);
            _comps.SoldierPanel.Pages.Foreach(count, (i, t) =>
            {
                Toggle tog = t.GetComponent<Toggle>();
                t.GetChild(1).GetComponent<Text>().text = (i + 1).ToString();
                // This runs each time the soldier tab is shown, so old listeners are removed
                // first; otherwise the same page toggles would collect duplicate handlers.
                tog.onValueChanged.RemoveAllListeners();
                tog.onValueChanged.AddListener((b) =>
                {
                    // Only a toggle turning on changes the page; turning off is ignored.
                    if (b) onClickPage(i);
                });
            });
            // Same invoke-then-isOn order as the tower tab, so page 0 loads even if its toggle was
            // already on.
            _comps.SoldierPanel.Pages.GetChild(0).GetComponent<Toggle>().onValueChanged.Invoke(true);
            _comps.SoldierPanel.Pages.GetChild(0).GetComponent<Toggle>().isOn = true;
        }

        private void onClickPage(int i)
        {
            _pageIdx = i;
            resetSoldierGrid(_comps.SoldierPanel.Grids, GlobalConfig.EncyclopediaSoldierConfigs, _pageIdx);
        }

        private void resetSoldierGrid(Transform grids, EncyclopediaSoldierConfig[] soldierConfigs, int pageIdx)
        {
            // Shows at most MAX_COUNT configs starting at pageIdx * MAX_COUNT; for example, 45
            // configs on page 2 give 45 - 40 = 5 items, indices 40 to 44.
            int count = soldierConfigs.Length - pageIdx * MAX_COUNT;
            count = count > MAX_COUNT ? MAX_COUNT : count;
            // Switch-off is allowed while each item's Init turns its toggle off, then disallowed
            // again so that one item stays selected.
            grids.GetComponent<ToggleGroup>().allowSwitchOff = true;
            grids.Foreach<EncyclopediaSoldierItemComp>(count, (i, comp) =>
            {
                var config = soldierConfigs[i + pageIdx * MAX_COUNT];
                comp.Init(config);
            });
            // The first item is selected automatically only when it is unlocked; a locked first
            // item leaves the detail view as it was.
            if (grids.GetChild(0).GetComponent<Toggle>().interactable)
            {
                grids.GetChild(0).GetComponent<Toggle>().onValueChanged.Invoke(true);
                grids.GetChild(0).GetComponent<Toggle>().isOn = true;
            }
            grids.GetComponent<ToggleGroup>().allowSwitchOff = false;
        }

        private void onCloseBookPanel(object obj)
        {
            // Reached from the CloseBookPanel message or from onBackKey.
            _comps.PanelEffect.Hide();
            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, onBackKey);
            _world.Messenger.Broadcast(GameMapWorldMsgID.MainUIMaskClose);
        }

        private void onOpenBookPanel(object obj)
        {
            _comps.PanelEffect.Show();
            // Selects the first switch toggle on every open; the invoke-then-isOn order makes its
            // listener run even if it is already on.
            _comps.SwitchList.GetChild(0).GetComponent<Toggle>().onValueChanged.Invoke(true);
            _comps.SwitchList.GetChild(0).GetComponent<Toggle>().isOn = true;
            // Registered with 10 as the extra argument, only while the panel is open.
            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, onBackKey, 10);
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_UI_14");
        }

        private void onBackKey(object obj)
        {
            // Abort on OnBackKey is called before the close, which then removes this handler.
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            onCloseBookPanel(null);
        }
        #endregion

        public void LogicUpdate()
        {
        }
    }
}
