using System.Collections.Generic;
using System.IO;
using System.Linq;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Worlds.Battle;
using Worlds.GameMap;
using Worlds.Login;
using Xunit;
using MainPanelComps = Worlds.GameMap.MainPanelComps;

namespace Game.Tests
{
    public class LevelUnlockTests
    {
        [Fact]
        public void WinningTheFirstLevelOpensTheSecondWithItsWavesAndUnlocksItsHero()
        {
            SceneManager.sceneLoaded += Flags;
            try
            {
                var map = GameMapTests.StartMap(() => { GameMapTests.SetUpHeroHallPanel(); BattleTests.SetUpPrefabs(); });
                var flags = GameMapTests.Panel<MapPanelComps>("MapPanel").MapsNode;
                Assert.Equal(new[] { true, false }, new[] { 0, 1 }.Select(i => flags.GetChild(i).gameObject.activeSelf));
                // The second hero unlocks with the second level: its row shows the unlock text, no select button.
                var hall = ViewSecondHero();
                Assert.Equal(MultiLanguage.ToCL(((int)MultiLanguageKeyID.HeroHall_Unlock).ToString()).Replace("*", "Xuanwu Gate"), hall.gUseText.GetComponent<Text>().text);
                Assert.False(hall.SelectHero.gameObject.activeSelf);
                EventSystem.Click(hall.Complete.gameObject);

                // More HP than the 12 soldiers take (3 each): they all get through and the level is won.
                GlobalConfig.BattleSceneConfigs[0].HP = 40;
                var over = LetEveryEnemyThrough(map);
                Assert.True(over.Def_Win_Panel.activeSelf);
                Assert.Contains("\"SceneID\": 10001001", File.ReadAllText(GameRecordDatas.Path));
                EventSystem.Click(over.Def_Win_Quit.gameObject);

                map = GameHost.WaitFor<GameMapWorld>();
                flags = GameMapTests.Panel<MapPanelComps>("MapPanel").MapsNode;
                // The unlock animation shows the new flag last.
                Assert.True(FrameDriver.RunUntil(() => flags.GetChild(1).gameObject.activeSelf && map.MapData.NewUnlockSceneLevel == 0, 5));
                Assert.True(GameMapTests.Panel<MainPanelComps>("MainPanel").HeroPoint.activeSelf);
                hall = ViewSecondHero();
                EventSystem.Click(hall.SelectHero.gameObject);
                Assert.Equal("LinYue", map.MapData.CurrentHero);
                EventSystem.Click(hall.Complete.gameObject);
                GameMapTests.NoErrors();

                EventSystem.Click(flags.GetChild(1).gameObject);
                Assert.Equal("Gate Road", GameMapTests.Panel<GameModeSelectPanelComps>("GameModeSelectPartPanel").Default.Name.text);
                map.Messenger.Broadcast(GameMapWorldMsgID.GameModeSelect_Join, null);
                var battle = GameHost.WaitFor<BattleWorld>();
                Assert.Equal((10001001, "LinYue"), (battle.SceneConfig.SceneID, battle.MainHero));
                var builder = battle.Part<SoldierBuilderManager>();
                Assert.True(FrameDriver.RunUntil(() => builder.SoldierBuildConfigs != null, 5));
                // One entry a soldier: two of turn 1, six of turn 2.
                Assert.Equal(new[] { 1, 1, 2, 2, 2, 2, 2, 2 }, builder.SoldierBuildConfigs.Select(w => w.TurnID));
            }
            finally
            {
                SceneManager.sceneLoaded -= Flags;
                // The hall's last viewed hero is static: the next test's game opens as a new run.
                HeroHallPanelPart.SoldierType = null;
            }
        }

        [Fact]
        public void LettingEveryEnemyThroughLosesTheFirstLevelAndUnlocksNothing()
        {
            SceneManager.sceneLoaded += Flags;
            try
            {
                var over = LetEveryEnemyThrough(GameMapTests.StartMap(BattleTests.SetUpPrefabs));
                Assert.True(over.Lose_Panel.activeSelf && !over.Def_Win_Panel.activeSelf);
                // The loss earns no star over the new record's entry: that keeps its HP and takes
                // the turn reached; no next level, no hero noted.
                var record = GameRecordDatas.Decode(File.ReadAllText(GameRecordDatas.Path)).Records[0];
                var lost = Assert.Single(record.MapSceneDatas);
                Assert.Equal((1001, 0, 0, 3), (lost.SceneID, lost.HP, lost.MaxHP, lost.TurnIndex));
                Assert.Equal(0, record.NewUnlockSceneLevel);
                Assert.Empty(record.NewUnlockHero);
            }
            finally
            {
                SceneManager.sceneLoaded -= Flags;
            }
        }

        [Fact]
        public void OnlyAWinAddsTheNextLevelAndItsHeroNoteAndOnlyOnce()
        {
            GameHost.Start<LoginWorld>();
            var record = new GameRecordData { MapSceneDatas = new List<MapSceneData>() };
            void Over(int scene, int hp) => record.SceneOver(scene, hp, 20, 0, 3, 0, SceneMode.Default, scene == 1001 ? 0 : 1, GlobalConfig.BattleSceneConfigs, GlobalConfig.GameMapGlobalConfigs);
            Over(1001, 0);
            Assert.Single(record.MapSceneDatas);
            Assert.Equal(0, record.NewUnlockSceneLevel);
            Assert.Empty(record.NewUnlockHero);
            Over(1001, 20);
            var second = record.MapSceneDatas[1];
            Assert.Equal((10001001, 0, 1, SceneMode.Default), (second.SceneID, second.HP, second.Order, second.Mode));
            Assert.Equal(1, record.NewUnlockSceneLevel);
            Assert.Equal(new[] { GlobalConfig.HeroConfigs["LinYue"].UnLock }, record.NewUnlockHero);
            // Once seen, the notes are cleared; winning either level again notes nothing new.
            record.NewUnlockSceneLevel = 0;
            record.NewUnlockHero.Clear();
            Over(1001, 20);
            Over(10001001, 20);
            Assert.Equal(2, record.MapSceneDatas.Count);
            Assert.Equal(0, record.NewUnlockSceneLevel);
            Assert.Empty(record.NewUnlockHero);
        }

        /// <summary>
        /// Starts the first level from its flag on the map, calls its first wave and lets every
        /// enemy through until the game-over panel shows.
        /// </summary>
        private static GameOverComps LetEveryEnemyThrough(GameMapWorld map)
        {
            var battle = BattleJobsTests.Join(map);
            Time.timeScale = 8;
            BattleJobsTests.FirstEnemy(battle);
            var over = GameObject.Find("GameOverPanel").GetComponent<GameOverComps>();
            Assert.True(FrameDriver.RunUntil(() => over.Panel.activeSelf, 20), "no game-over panel");
            return over;
        }

        /// <summary>The map scene's level flags, one per shipped level, as the scene holds them.</summary>
        internal static void Flags(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == "GameMap")
            {
                GameMapTests.Panel<MapPanelComps>("MapPanel").MapsNode.GetChild(GlobalConfig.BattleSceneConfigs.Length - 1);
            }
        }

        /// <summary>Opens the hero hall and views the second hero (its row clicked on).</summary>
        private static HeroHallPanelPartComps ViewSecondHero()
        {
            EventSystem.Click(GameMapTests.Panel<MainPanelComps>("MainPanel").Hero.gameObject);
            var hall = GameMapTests.Panel<HeroHallPanelPartComps>("HeroHallPartPanel");
            FrameDriver.Step();
            var row = hall.HeroItemRows.GetComponentsInChildren<HeroHallPanelHeroItemComp>()[1].GetComponent<Toggle>();
            // The hall opens on the hero last viewed: its row is clicked off and on again.
            EventSystem.Click(row.gameObject);
            if (!row.isOn)
            {
                EventSystem.Click(row.gameObject);
            }
            Assert.Equal(MultiLanguage.ToCL(GlobalConfig.SoldierConfigs["LinYue"].Name), hall.heroName.text);
            return hall;
        }
    }
}
