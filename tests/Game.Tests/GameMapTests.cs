/*
 * Drives the game map world end to end through the real game started by GameHost, acting through
 * messenger broadcasts and simulated clicks on the placeholder panels. Most tests go through
 * StartMap: it creates a new record from the login world, waits for the map world and for its
 * loading screen to hide, and runs a prefab set-up helper first when one is given. Results are
 * checked on the in-memory MapData and, for most changes, on the save file decoded from
 * GameRecordDatas.Path, so the write to disk is covered too. Star, talent and hero-point
 * arithmetic is checked directly on the record and part methods.
 */
using System.IO;
using System.Linq;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Worlds.Battle;
using Worlds.GameMap;
using Worlds.Login;
using Xunit;
using MapMainPanelComps = Worlds.GameMap.MainPanelComps;
using HelpPart = Worlds.GameMap.HelpPart;
using SettingPanelComps = Worlds.GameMap.SettingPanelComps;
using HelpPanelComps = Worlds.GameMap.HelpPanelComps;
using ScorePartPanelComps = Worlds.GameMap.ScorePartPanelComps;

namespace Game.Tests
{
    public class GameMapTests
    {
        /// <summary>
        /// The soldier key of the hero a new record starts with; it looks up SoldierConfigs and the
        /// record's hero records.
        /// </summary>
        private const string Hero = "黎朝使者万朔";

        [Fact]
        public void OpeningLoadsTheMapAndOpensTheDifficultyPanelOnceForANewRecord()
        {
            var login = GameHost.Start<LoginWorld>();
            login.Messenger.Broadcast(LoginWorldMsgID.CreateRecord, null);
            // The map world replaces the login world within 5 seconds of simulated time; one more
            // frame shows the loading screen while the scene loads.
            Assert.True(FrameDriver.RunUntil(() => WorldBase.Current is GameMapWorld, 5));
            FrameDriver.Step();
            Assert.True(SceneLoading.I.gameObject.activeSelf);
            var map = (GameMapWorld)WorldBase.Current;
            Assert.True(FrameDriver.RunUntil(() => !SceneLoading.I.gameObject.activeSelf, 10));
            Assert.Equal("GameMap", SceneManager.GetActiveScene().name);
            Assert.True(map.ContainsPart<TalentPart>() && map.ContainsPart<CartPart>() && map.ContainsPart<HelpPart>());
            // A new record opens the difficulty panel, and the guide flag is then cleared in
            // memory and in the save, so this record does not open it again.
            Assert.True(Panel<DiffiucltySelectPartPanelComps>("DiffiucltySelectPartPanel").PanelEffect.gameObject.activeSelf);
            Assert.False(map.MapData.Guide.NewRecord);
            // The save is formatted JSON with a space after each colon, which this substring check
            // depends on.
            Assert.Contains("\"NewRecord\": false", File.ReadAllText(GameRecordDatas.Path));
            NoErrors();
        }

        [Fact]
        public void JoiningALevelCreatesTheBattleWithConfigHeroRecordAndRestartFlag()
        {
            var map = StartMap();
            // The map flags are scene art; this is the message a flag button sends.
            map.Messenger.Broadcast(GameMapWorldMsgID.GameModeSelect_OpenPanel, 0);
            var panel = Panel<GameModeSelectPanelComps>("GameModeSelectPartPanel");
            Assert.True(panel.PanelEffect.gameObject.activeSelf);
            // Index 0 of the broadcast picks the first battle scene config, whose name the panel
            // shows.
            Assert.Equal(GlobalConfig.BattleSceneConfigs[0].Name, panel.Default.Name.text);
            map.Messenger.Broadcast(GameMapWorldMsgID.GameModeSelect_Join, null);
            // Join swaps the world at once, so Current is already a BattleWorld here; its scene
            // config is filled in over later frames.
            var battle = Assert.IsType<BattleWorld>(WorldBase.Current);
            Assert.True(FrameDriver.RunUntil(() => battle.SceneConfig != null, 5));
            Assert.Equal(1001, battle.SceneConfig.SceneID);
            Assert.Equal(Hero, battle.MainHero);
            // The new record is the only one, at index 0, and this is a first start, not a
            // restart.
            Assert.Equal(0, battle.RecordDataIndex);
            Assert.False(battle.IsRestart);
            // The new record, never shown in the hero hall, holds the main hero's record that
            // Create looks up before it loads the level.
            Assert.NotNull(GameRecordDatas.RecordDatas.Records[0].HeroRecords.Find(h => h.SoldierType == Hero));
            // Terrain is set once the level itself has loaded.
            Assert.True(FrameDriver.RunUntil(() => battle.Terrain != null, 5));
        }

        [Fact]
        public void HeroHallListsAndViewsTheHeroAndSpendsResetsAndSavesTalentPoints()
        {
            var map = StartMap(SetUpHeroHallPanel);
            // Score 15 is what makes the hall below show 3 talent points in all.
            map.MapData.GetHeroRecord(Hero).Score = 15;
            var main = Panel<MapMainPanelComps>("MainPanel");
            EventSystem.Click(main.Hero.gameObject);
            var hall = Panel<HeroHallPanelPartComps>("HeroHallPartPanel");
            Assert.True(hall.gameObject.activeSelf);
            // One frame lets the hall build its hero rows.
            FrameDriver.Step();
            var row = hall.HeroItemRows.GetComponentInChildren<HeroHallPanelHeroItemComp>().GetComponent<Toggle>();
            Assert.True(row.interactable && row.isOn);
            // The opening marks the current hero's row; clicking it off and on again views it.
            EventSystem.Click(row.gameObject);
            EventSystem.Click(row.gameObject);
            Assert.Equal(MultiLanguage.ToCL(GlobalConfig.SoldierConfigs[Hero].Name), hall.heroName.text);
            // The viewed hero is already current, so the select button stays hidden.
            Assert.False(hall.SelectHero.gameObject.activeSelf);
            Assert.Equal("3", hall.TotalPoint.text);
            // Clicking the first talent row spends one point on talent 0, marks the part changed
            // and shows the tip box.
            EventSystem.Click(hall.HeroPointRows.GetChild(0).gameObject);
            Assert.Equal(1, map.MapData.GetHeroRecord(Hero).TalentTree[0]);
            Assert.True(hall.TipBox.activeSelf && map.Part<HeroHallPanelPart>().Changed);
            // Complete writes the record to disk, clears Changed and starts closing the hall.
            EventSystem.Click(hall.Complete.gameObject);
            Assert.False(map.Part<HeroHallPanelPart>().Changed);
            // The point is read back from disk, in the first hero record of record 0.
            Assert.Equal(1, GameRecordDatas.Decode(File.ReadAllText(GameRecordDatas.Path)).Records[0].HeroRecords[0].TalentTree[0]);
            Assert.True(FrameDriver.RunUntil(() => !hall.gameObject.activeSelf, 2));
            EventSystem.Click(main.Hero.gameObject);
            EventSystem.Click(hall.ResetPoint.gameObject);
            // ResetPoint sets every talent level of this hero back to 0.
            Assert.All(map.MapData.GetHeroRecord(Hero).TalentTree, v => Assert.Equal(0, v));
            NoErrors();
        }

        [Fact]
        public void HeroHallSelectsAnotherUnlockedHeroAndSavesIt()
        {
            var map = StartMap(SetUpHeroHallPanel);
            // hp 20 of 20 on scene 1001 is the full-HP win these tests use.
            WinFirstScene(map, 20);
            EventSystem.Click(Panel<MapMainPanelComps>("MainPanel").Hero.gameObject);
            var hall = Panel<HeroHallPanelPartComps>("HeroHallPartPanel");
            FrameDriver.Step();
            var rows = hall.HeroItemRows.GetComponentsInChildren<HeroHallPanelHeroItemComp>();
            // The second row is the second hero, unlocked by the second scene a win adds to the record.
            EventSystem.Click(rows[1].gameObject);
            Assert.Equal(MultiLanguage.ToCL(GlobalConfig.SoldierConfigs["LinYue"].Name), hall.heroName.text);
            // Selecting makes LinYue current at once and hides the button, as the viewed hero is
            // now the current one.
            EventSystem.Click(hall.SelectHero.gameObject);
            Assert.Equal("LinYue", map.MapData.CurrentHero);
            Assert.False(hall.SelectHero.gameObject.activeSelf);
            // The first hero, viewed again (its row off and on), can be selected back.
            EventSystem.Click(rows[0].gameObject);
            EventSystem.Click(rows[0].gameObject);
            // The first hero is no longer current, so its select button shows.
            Assert.True(hall.SelectHero.gameObject.activeSelf);
            EventSystem.Click(hall.Complete.gameObject);
            // Complete saves LinYue, as the first hero was only viewed and never selected back.
            Assert.Equal("LinYue", GameRecordDatas.Decode(File.ReadAllText(GameRecordDatas.Path)).Records[0].CurrentHero);
            NoErrors();
        }

        [Fact]
        public void EquipmentViewsWaresAndEquipsAndRemovesOnlyUnlockedOnes()
        {
            var map = StartMap(SetUpEquipmentPanel);
            // The first score entry that unlocks a ware; adding its key to UnlockScore unlocks
            // that ware before the panel opens.
            var unlock = GlobalConfig.ScoreConfigs.First(s => s.Value.WareId > 0);
            map.MapData.UnlockScore.Add(unlock.Key);
            EventSystem.Click(Panel<MapMainPanelComps>("MainPanel").Equip.gameObject);
            var panel = Panel<EquipmentPartComps>("EquipmentPartPanel");
            Assert.True(panel.gameObject.activeSelf);
            FrameDriver.Step();
            var items = panel.ItemRowsContent.GetChild(0).GetComponentsInChildren<EquipmentPartItemComp>();
            // The unlocked ware sits first in the first item row.
            Assert.Equal(unlock.Value.WareId, items[0]._config.WareId);
            // A locked ware shows its unlock text and cannot be equipped.
            EventSystem.Click(items[1].gameObject);
            Assert.True(panel.Lock.gameObject.activeSelf);
            Assert.False(panel.btnEquip.gameObject.activeSelf);
            // The opening marks the first ware; clicking it off and on again views it.
            EventSystem.Click(items[0].gameObject);
            EventSystem.Click(items[0].gameObject);
            Assert.False(panel.Lock.gameObject.activeSelf);
            EventSystem.Click(panel.btnEquip.gameObject);
            // Equip arms the viewed ware; clicking slot 1 of the three puts it there and saves at
            // once, leaving the others 0.
            var slot = panel.ReadyEquip.GetChild(1).gameObject;
            EventSystem.Click(slot);
            Assert.Equal(new[] { 0, unlock.Value.WareId, 0 }, map.MapData.Equipment);
            Assert.Equal(new[] { 0, unlock.Value.WareId, 0 }, GameRecordDatas.Decode(File.ReadAllText(GameRecordDatas.Path)).Records[0].Equipment);
            // A click on the filled slot views its ware, which can then be removed.
            EventSystem.Click(slot);
            Assert.True(panel.btnRemove.gameObject.activeSelf);
            // Removing clears the slot and writes the save again.
            EventSystem.Click(panel.btnRemove.gameObject);
            Assert.Equal(new[] { 0, 0, 0 }, GameRecordDatas.Decode(File.ReadAllText(GameRecordDatas.Path)).Records[0].Equipment);
            EventSystem.Click(panel.btnClose.gameObject);
            // Close hides the panel over a short effect, so the test waits up to 2 seconds.
            Assert.True(FrameDriver.RunUntil(() => !panel.gameObject.activeSelf, 2));
            NoErrors();
        }

        [Fact]
        public void ARemovedWareCannotBeRemovedAgainWhileAnotherIsEquipped()
        {
            var map = StartMap(SetUpEquipmentPanel);
            // Slots 0 and 2 start filled without going through the panel.
            map.MapData.Equipment = new[] { 1, 0, 2 };
            EventSystem.Click(Panel<MapMainPanelComps>("MainPanel").Equip.gameObject);
            var panel = Panel<EquipmentPartComps>("EquipmentPartPanel");
            FrameDriver.Step();
            var items = panel.ItemRowsContent.GetChild(0).GetComponentsInChildren<EquipmentPartItemComp>();
            // Two clicks, off then on, view the first ware and show its remove button.
            EventSystem.Click(items[0].gameObject);
            EventSystem.Click(items[0].gameObject);
            EventSystem.Click(panel.btnRemove.gameObject);
            // The remove button is still shown; a second press removes nothing.
            EventSystem.Click(panel.btnRemove.gameObject);
            // Only slot 0 was cleared, and only once; slot 2 keeps ware 2 through the second
            // press.
            Assert.Equal(new[] { 0, 0, 2 }, GameRecordDatas.Decode(File.ReadAllText(GameRecordDatas.Path)).Records[0].Equipment);
            NoErrors();
        }

        [Fact]
        public void TalentTreeBuysWithStarsFromTheCampBuildingAndResets()
        {
            var map = StartMap();
            // The win gives 3 stars to spend on talents.
            WinFirstScene(map, 20);
            // The first of the six camp buildings wired up by CampBuildings.
            var building = CampBuildings(map)[0];
            // The talent row's level item is prefab content: one level per row in the data.
            Panel<TalentPartComps>("TalentPartPanel").Row.GetChild(0);
            // This is the message a camp building sends when clicked; it shows the talent box for
            // that building.
            map.Messenger.Broadcast(GameMapWorldMsgID.Clickbuild_Camp, building);
            var box = Panel<TalentPartComps>("TalentPartPanel").gBox;
            Assert.True(box.activeInHierarchy);
            EventSystem.Click(box);
            // Buying talent 0 at level 1 costs one star: 3 minus 1 leaves 2, and the save holds
            // the new level.
            Assert.Equal(1, map.MapData.TalentTree[0]);
            Assert.Equal(2, map.Part<TalentPart>().GetSurplusStar());
            Assert.Equal(1, GameRecordDatas.Decode(File.ReadAllText(GameRecordDatas.Path)).Records[0].TalentTree[0]);
            // ResetTalentTree refunds it: level 0 and 3 stars again.
            map.Messenger.Broadcast(GameMapWorldMsgID.ResetTalentTree, null);
            Assert.Equal(0, map.MapData.TalentTree[0]);
            Assert.Equal(3, map.Part<TalentPart>().GetSurplusStar());
            NoErrors();
        }

        [Fact]
        public void CampOpensSwitchesToNightAndShowsCartAndGuard()
        {
            var map = StartMap();
            var main = Panel<MapMainPanelComps>("MainPanel");
            EventSystem.Click(main.Camp.gameObject);
            var camp = Panel<CampPartPanelComps>("CampPanel");
            // The camp panel shows over several frames, so the test waits up to 5 seconds.
            Assert.True(FrameDriver.RunUntil(() => camp.PanelEffect.gameObject.activeSelf, 5));
            map.Messenger.Broadcast(GameMapWorldMsgID.ClickNight_Camp, null);
            // Night is kept as y = -1 in CampMapOrLight; GetCampDayOrNight reads true for it, and
            // the save holds the value.
            Assert.Equal(-1, map.MapData.CampMapOrLight.y);
            Assert.True(CampPart.GetCampDayOrNight());
            Assert.Contains("\"y\": -1", File.ReadAllText(GameRecordDatas.Path));
            map.Messenger.Broadcast(GameMapWorldMsgID.OpenCartPanel, null);
            var cart = Panel<CartPartPanelComps>("CartPanel");
            Assert.True(cart.PanelEffect.gameObject.activeSelf);
            // Passing true counts inactive items too, so the panel has one item per cart config.
            Assert.Equal(GlobalConfig.CartConfigs.Count, cart.content.GetComponentsInChildren<CartItemComp>(true).Length);
            // Viewing cart config 2 opens the detail view.
            map.Messenger.Broadcast(GameMapWorldMsgID.CartPanel_View, GlobalConfig.CartConfigs[2]);
            Assert.True(cart.gView.activeSelf);
            map.Messenger.Broadcast(GameMapWorldMsgID.OpenGuardPanel, null);
            Assert.True(Panel<GuardPartPanelComps>("GuardPanel").PanelEffect.gameObject.activeSelf);
            NoErrors();
        }

        [Fact]
        public void EncyclopediaShowsOnlyUnlockedTowersAndTheSoldierPages()
        {
            var map = StartMap();
            EventSystem.Click(Panel<MapMainPanelComps>("MainPanel").Book.gameObject);
            var book = Panel<EncyclopediaPartPanelComps>("EncyclopediaPartPanel");
            // First tower type in the list: its first level is open in a new record and its second
            // is locked.
            var archers = book.TowerPanel.TowersList.GetChild(0);
            Assert.True(archers.GetChild(0).GetComponent<Toggle>().interactable);
            Assert.False(archers.GetChild(1).GetComponent<Toggle>().interactable);
            Assert.True(book.PanelEffect.gameObject.activeSelf);
            map.Messenger.Broadcast(GameMapWorldMsgID.Book_ShowSoldierPanel, null);
            // The soldier page's second tab is locked in a new record.
            Assert.False(book.SwitchList.GetChild(1).GetComponent<Toggle>().interactable);
            // The mage's page states its soldier's power and the words of its speed and range bands.
            map.Messenger.Broadcast(GameMapWorldMsgID.Book_SelectTower, System.Array.Find(GlobalConfig.TowerConfigs, c => c.TowerType == TowerType.Caster && c.Level == 1));
            // Each named field's second child holds its value text: the mage soldier's power
            // range, then the words for its speed and range bands.
            Assert.Equal(new[] { "9-15", "慢", "近" }, new[] { "magic", "speed", "range" }.Select(f => book.TowerPanel.Fields.Find(f).GetChild(1).GetComponent<Text>().text));
            NoErrors();
        }

        [Fact]
        public void SettingsHelpScoreEscapeAndBackToTheTitleScreen()
        {
            var map = StartMap();
            var main = Panel<MapMainPanelComps>("MainPanel");
            var settings = Panel<SettingPanelComps>("SettingPanel");
            // The new record's difficulty panel takes the first Escape; the next opens the settings.
            var difficulty = Panel<DiffiucltySelectPartPanelComps>("DiffiucltySelectPartPanel");
            // The first Escape closes the difficulty panel opened for the new record and stops
            // there, leaving the settings closed.
            Escape();
            Assert.False(difficulty.PanelEffect.gameObject.activeSelf);
            Assert.False(settings.PanelEffect.gameObject.activeSelf);
            Escape();
            Assert.True(settings.PanelEffect.gameObject.activeSelf);
            // The music slider starts at 0.4, compared to three decimal places.
            Assert.Equal(0.4f, settings.Music.value, 3);
            map.Messenger.Broadcast(GameMapWorldMsgID.CloseSettingPanel, null);
            EventSystem.Click(main.Help.gameObject);
            Assert.True(Panel<HelpPanelComps>("HelpPanel").PanelEffect.gameObject.activeSelf);
            EventSystem.Click(main.Score.gameObject);
            Assert.True(Panel<ScorePartPanelComps>("ScorePartPanel").PanelEffect.gameObject.activeSelf);
            // Checked before quitting, as the rest of the test is only the switch back to the
            // login world.
            NoErrors();
            // The quit button's own listener (the panel root is hidden in the placeholder prefab).
            settings.Quit.onClick.Invoke();
            // Quitting ends with the login world current again.
            GameHost.WaitFor<LoginWorld>();
        }

        [Fact]
        public void StarsCountHpLostAndOnlyABetterResultReplacesTheSavedOne()
        {
            var scenes = GlobalConfig.BattleSceneConfigs;
            GameHost.Start<LoginWorld>();
            // A bare record with no scene data, so each SceneOver below acts on the single entry
            // for scene 1001.
            var record = new GameRecordData { MapSceneDatas = new System.Collections.Generic.List<MapSceneData>() };
            // hp 9 of 20 at difficulty 0 gives 1 star.
            record.SceneOver(1001, 9, 20, 0, 3, 0, SceneMode.Default, 0, scenes, GlobalConfig.GameMapGlobalConfigs);
            Assert.Equal(1, record.Star);
            // hp 18 of 20 at difficulty 1 is a better result and replaces it: 3 stars, while
            // TurnIndex reads 3.
            record.SceneOver(1001, 18, 20, 1, 2, 0, SceneMode.Default, 0, scenes, GlobalConfig.GameMapGlobalConfigs);
            Assert.Equal(3, record.Star);
            Assert.Equal(3, record.MapSceneDatas[0].TurnIndex);
            // hp 10 of 20 gives only 2 stars, so the total stays 3, yet the entry now reads
            // difficulty 2.
            record.SceneOver(1001, 10, 20, 2, 3, 0, SceneMode.Default, 0, scenes, GlobalConfig.GameMapGlobalConfigs);
            Assert.Equal(3, record.Star);
            Assert.Equal(2, record.MapSceneDatas[0].Diffiuclty);
            // hp 0 does not change the total.
            record.SceneOver(1001, 0, 20, 2, 3, 0, SceneMode.Default, 0, scenes, GlobalConfig.GameMapGlobalConfigs);
            Assert.Equal(3, record.Star);
            // GetStar works on a bare entry: 10 of 20 in Default mode gives 2, and Hero mode with
            // HP 1 and no MaxHP gives 1.
            Assert.Equal(2, GameRecordData.GetStar(scenes, new MapSceneData { SceneID = 1001, HP = 10, MaxHP = 20, Mode = SceneMode.Default }));
            Assert.Equal(1, GameRecordData.GetStar(scenes, new MapSceneData { SceneID = 1001, HP = 1, Mode = SceneMode.Hero }));
            // GetMaxStar reports 6 for this record.
            Assert.Equal(6, record.GetMaxStar(scenes));
        }

        [Fact]
        public void TalentAndCartCostsComeOutOfTheStarsAndHeroPointsFollowTheLevel()
        {
            var map = StartMap();
            WinFirstScene(map, 20);
            // Two talents at level 1 take two of the three stars, leaving 1.
            map.MapData.TalentTree = new[] { 1, 1, 0, 0, 0, 0 };
            Assert.Equal(1, map.Part<TalentPart>().GetSurplusStar());
            map.MapData.CartLevel = 2;
            // Cart level 2 takes its config's cost out of the same star pool.
            Assert.Equal(1 - GlobalConfig.CartConfigs[2].Cost, map.Part<TalentPart>().GetSurplusStar());
            var hero = map.MapData.GetHeroRecord(Hero);
            // Score 105 reaches level 3 with 10 over and gives 6 hero points.
            hero.Score = 15 + 80 + 10;
            Assert.Equal(3, hero.Level);
            Assert.Equal(10, hero.LvScore);
            Assert.Equal(6, hero.Count);
            hero.TalentTree = new[] { 1, 0, 0, 0, 0 };
            // Talent 0 at level 1 costs the Stars of the hall part's entry for this hero, taken
            // out of the 6 points.
            Assert.Equal(6 - map.Part<HeroHallPanelPart>()[Hero, 1, 1].Stars, map.Part<HeroHallPanelPart>().GetSurplusPoint());
        }

        internal static GameMapWorld StartMap(System.Action setUpPrefabs = null)
        {
            var login = GameHost.Start<LoginWorld>();
            // Runs after the login world is up and before CreateRecord, so the prefab edits are in
            // place when the map world builds its panels.
            setUpPrefabs?.Invoke();
            login.Messenger.Broadcast(LoginWorldMsgID.CreateRecord, null);
            var map = GameHost.WaitFor<GameMapWorld>();
            // The loading screen hides only once the map scene and its panels are in place.
            Assert.True(FrameDriver.RunUntil(() => !SceneLoading.I.gameObject.activeSelf, 10));
            return map;
        }

        /// <summary>The root of a loaded panel (hidden roots too, as the placeholder scene keeps them).</summary>
        internal static T Panel<T>(string name) where T : Component
        {
            return GameObject.Find(name).GetComponent<T>();
        }

        private static void WinFirstScene(GameMapWorld map, int hp)
        {
            // Scene 1001 at the given hp of 20, difficulty 0, Default mode; with hp 20 this is 3
            // stars.
            map.MapData.SceneOver(1001, hp, 20, 0, 3, 0, SceneMode.Default, 0, GlobalConfig.BattleSceneConfigs, GlobalConfig.GameMapGlobalConfigs);
        }

        /// <summary>
        /// The camp's six talent buildings are scene art; this puts them where the camp prefab
        /// holds them (placeholder children of the camp panel) and lets the camp initialise them.
        /// </summary>
        private static System.Collections.Generic.List<TalentID> CampBuildings(GameMapWorld map)
        {
            var camp = Panel<CampPartPanelComps>("CampPanel");
            for (int i = 1; i <= 6; i++)
            {
                // Each building is found by path under the camp panel and numbered 1 to 6 in
                // order.
                var b = GameObject.Find("CampPanel/Building" + i).GetComponent<TalentID>();
                b.talentID = i;
                // Added to the camp's own list, which is also returned, then initialised against
                // the map world.
                camp.btnTalents.Add(b);
                b.Init(map);
            }
            return camp.btnTalents;
        }

        /// <summary>
        /// What the equipment panel's prefab holds: its show and hide on the panel root, one item
        /// row with one ware item (the panel copies both as it needs), a page toggle with its
        /// number, and three ready slots, each set to its place in the record's Equipment.
        /// </summary>
        private static void SetUpEquipmentPanel()
        {
            // WaitForCompletion makes the Addressables load synchronous, so the prefab is ready
            // for the next line.
            var panel = Prefab("Worlds/GameMap/EquipmentPart/Panel");
            panel.AddComponent<PanelEffect_1>();
            var comps = panel.GetComponent<EquipmentPartComps>();
            // The first item of the first row is the template the panel copies for further wares.
            var item = comps.ItemRowsContent.GetChild(0).GetChild(0).gameObject;
            item.AddComponent<Toggle>();
            item.AddComponent<EquipmentPartItemComp>();
            var page = comps.Pages.GetChild(0);
            page.GetComponent<Toggle>();
            page.GetChild(1).GetComponent<Text>();
            for (int i = 0; i < 3; i++)
            {
                var slot = comps.ReadyEquip.GetChild(i).gameObject;
                slot.AddComponent<Button>();
                // Each slot's index is its position in the record's Equipment array.
                slot.AddComponent<EquipmentPartReadyItemComp>().index = i;
            }
            BattleTests.Settle(panel);
        }

        /// <summary>
        /// What the hero hall's prefab holds: its show and hide on the panel root, a hero row
        /// (a toggle with its portrait as first child) for each hero in the data, the five
        /// talent rows and the text beside the select button.
        /// </summary>
        internal static void SetUpHeroHallPanel()
        {
            var panel = Prefab("Worlds/GameMap/HeroHallPart/Panel");
            panel.AddComponent<PanelEffect_1>();
            var comps = panel.GetComponent<HeroHallPanelPartComps>();
            comps.gUseText.AddComponent<Text>();
            // One hero row per entry in HeroConfigs, in child order.
            for (int i = 0; i < GlobalConfig.HeroConfigs.Count; i++)
            {
                var hero = comps.HeroItemRows.GetChild(i).gameObject;
                hero.AddComponent<Toggle>();
                hero.transform.GetChild(0).GetComponent<Image>();
                hero.AddComponent<HeroHallPanelHeroItemComp>();
            }
            // Five talent rows, one per entry of a hero's five-entry TalentTree.
            for (int i = 0; i < 5; i++)
            {
                comps.HeroPointRows.GetChild(i).GetComponent<HeroHallItemComp>();
            }
            BattleTests.Settle(panel);
        }

        private static GameObject Prefab(string key)
        {
            return Addressables.LoadAssetAsync<GameObject>(key).WaitForCompletion();
        }

        private static void Escape()
        {
            // Holding the key for half a second of frames, then releasing it and stepping once,
            // makes each call one whole press, so two calls in a row count as two presses.
            FrameDriver.PressKey(KeyCode.Escape);
            FrameDriver.RunFor(0.5f);
            FrameDriver.ReleaseKey(KeyCode.Escape);
            FrameDriver.Step();
        }

        internal static void NoErrors()
        {
            // Log lines begin with their type name, so these prefixes match error and exception
            // entries.
            Assert.DoesNotContain(GameHost.Log, l => l.StartsWith("Error") || l.StartsWith("Exception"));
        }
    }
}
