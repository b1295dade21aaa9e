/*
 * These tests check how the game's config tables are read. A hand-built table goes through each
 * table's own parser: the grid reader of the scene table, the line readers of the tower and
 * hero-talent tables, and the header-named reader of the skill table. Then GlobalConfig.LoadConfig
 * loads the shipped tables, and the test checks that their cross-references between tables
 * resolve. Last, GameRecordDatas writes the save records to disk and reads them back, including
 * from a broken file. The tests share static state: the GlobalConfig tables,
 * GameRecordDatas.RecordDatas and the thread's current culture. Each test that asserts on
 * GameHost.Log or on the save file calls GameHost.Reset first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Worlds.Battle;
using Worlds.GameMap;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The config tables through their own parsers (and the text helpers under them), the shipped
    /// tables through GlobalConfig.LoadConfig, and the save file through GameRecordDatas.
    /// </summary>
    public class ConfigTests
    {
        // --- parsers on small tables -------------------------------------------------------------

        [Fact]
        public void GridTableSkipsHeadersAndReadsQuotedListVectorAndEnumCells()
        {
            // 4 header rows (one with a quoted line break), CRLF between rows and LF inside quoted
            // cells as spreadsheets export them, a trailing blank line, and a French culture, as on a player's machine: numbers must still read "1.5" as 1.5.
            string csv =
                "\"#关卡配置\r\nsecond header line\",,,\r\n" +
                "SceneOrder,SceneID,SceneMapID,Enable,UnlockOrder,SceneMode,Landform,LoadingId,HP,Gold,Heros,HeroScore,DisableHero,DisableCartTalent,DisableTowers,SupportSkillLevel,BuildLock,SkillLock,Icon,NewTowerTip,WindDirection,Cartoon,Name,LangName,Details,LangDetails\r\n" +
                "-,-,-\r\n" +
                "-,-,-\r\n" +
                "3,1003,1001,1,4'5,2,,1,20,400,黎朝使者万朔'英雄2,,0,,,3,1.5\\2'-3\\4,1021,Scene_3,,1'2,,\"Gate, North\",,\"Say \"\"hold\"\"\nthe line.\",\r\n" +
                "4,1004,1001,,,,,,,,,,,,,,,,,,,,,,,\r\n" +
                "\r\n";
            // Keeps the thread's culture so the finally block can put it back; leaving fr-FR set
            // would change how later parses on this thread read decimals.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // fr-FR writes decimals with a comma, so a parser that used the current culture would
            // misread "1.5" in the BuildLock cell.
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                BattleSceneConfig[] scenes = BattleSceneConfig.ToArray(csv);

                // The quoted line break in the first header and the LF inside the Details cell
                // must not split records, and the blank last line must add no row.
                Assert.Equal(2, scenes.Length);
                BattleSceneConfig scene = scenes[0];
                Assert.Equal(1003, scene.SceneID);
                Assert.True(scene.Enable);
                // An apostrophe separates list items, so "4'5" gives {4, 5}.
                Assert.Equal(new[] { 4, 5 }, scene.UnlockOrder);
                // Enum cells hold numbers: "2" is read as the SceneMode member with value 2.
                Assert.Equal(SceneMode.Hero, scene.SceneMode);
                Assert.Equal(new[] { "黎朝使者万朔", "英雄2" }, scene.Heros);
                // A backslash separates a vector's parts and an apostrophe separates vectors:
                // "1.5\2'-3\4" gives (1.5, 2) and (-3, 4).
                Assert.Equal(new[] { new Vector2(1.5f, 2), new Vector2(-3, 4) }, scene.BuildLock);
                Assert.Equal(new[] { SkillNames.LeiPiJiNeng }, scene.SkillLock);
                // The list "1'2" is read member by member into the WindDirection enum.
                Assert.Equal(new[] { WindDirection.W, WindDirection.North }, scene.WindDirection);
                // The quotes are stripped, and the comma inside them stays part of the cell.
                Assert.Equal("Gate, North", scene.Name);
                // A doubled quote inside a quoted cell becomes one quote, and the LF inside the
                // cell stays in the text.
                Assert.Equal("Say \"hold\"\nthe line.", scene.Details);
                // The row ends with a comma, so the last column exists but is empty.
                Assert.Equal("", scene.LangDetails);

                // Empty cells give the defaults the readers check for: 0, false, null lists, "".
                BattleSceneConfig empty = scenes[1];
                // This row fills only its first columns; every other cell is empty.
                Assert.Equal(4, empty.SceneOrder);
                Assert.False(empty.Enable);
                Assert.Null(empty.UnlockOrder);
                Assert.Null(empty.SkillLock);
                Assert.Null(empty.BuildLock);
                Assert.Equal("", empty.Icon);
            }
            finally
            {
                // Runs even when an assertion fails, so a failing test cannot leave fr-FR behind.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LineTablesSkipHeadersWithWindowsLineEnds()
        {
            // Split on '\n' and trim each line (TowerConfig), or StringHelper.ToCsvLines
            // (HeroTalentConfig): both must drop the '\r' and leave no empty row at the end.
            string towers =
                "#塔配置\r\nTowerType,Level\r\n-\r\n-\r\n" +
                "1,2,Archer Tower II,2,100\\80,弓箭手2'弓箭手2,,0,0,0,Tower_Archer2,Icon,Icon_Sel,Icon_Dis,A'B,,Summary,,2051'2052\r\n";
            // Splitting on '\n' leaves an empty last element after the final CRLF; Single fails if
            // that element becomes a row.
            TowerConfig tower = Assert.Single(TowerConfig.ToArray(towers));
            Assert.Equal(TowerType.Archer, tower.TowerType);
            Assert.Equal(2, tower.Level);
            // "100\80" is one vector, read as (100, 80).
            Assert.Equal(new Vector2(100, 80), tower.Size);
            Assert.Equal(new[] { "弓箭手2", "弓箭手2" }, tower.TopSoldiers);
            // The empty cell gives a null list, as in the grid reader.
            Assert.Null(tower.BottomSoldiers);
            Assert.Equal(new[] { "2051", "2052" }, tower.Skills);

            string talents =
                "#英雄天赋配置\r\nSoldierType,ID\r\n-\r\n-\r\n" +
                "黎朝使者万朔,5,1,1,Talent_5,Icon_5,1021,1,Thunderbolt\r\n" +
                "\r\n" +
                "黎朝使者万朔,4,1,1,Talent_4,Icon_4,201,2,Sharper strikes\r\n\r\n";
            // The blank line between the rows and the two blank lines at the end must give no
            // rows, so only 2 rows are read.
            HeroTalentConfig[] rows = HeroTalentConfig.ToArray(talents);
            Assert.Equal(2, rows.Length);
            Assert.Equal(SkillNames.LeiPiJiNeng, rows[0].Skill);
            Assert.Equal("Thunderbolt", rows[0].SkillDes);
            Assert.Equal(2, rows[1].Level);
        }

        [Fact]
        public void SkillTableReadsColumnsByHeaderNameAndKeepsTheFirstOfARepeatedRow()
        {
            // Clears the log so the duplicate-row error checked below can only come from this
            // parse.
            GameHost.Reset();
            // The table has three rows: id 204 level 1 with Order 1, the same id and level with
            // Order 9, and a row with no id. The first row stops before the Icon and CastIcon
            // columns.
            string csv =
                "#技能配置\n" +
                "Id,Level,Order,TagMoveState,Call,CallNum,CallInterval,CallAlive,FlySpeed,Gravity,BullentTime,Crit,Range,SkillCD,Damage1,Damage2,DamageRange,KeepTime,StateType,BulletName,ThrSkillTag,SilenceNum,TargetName,SkillDes,DamageType,Life,Corpse,ProNum,Probablily,MoveDis,Death,Alert,PlayerCast,Icon,CastIcon\n" +
                "-\n-\n" +
                "204,1,1,2'99'5,Wolf'Bear,1'2,0.5'1.25,,300,0\\-9.8,,,,,,,,,201'224,,64,,,,,,,,0.25,,,,1\n" +
                "204,1,9\n" +
                ",,,\n";
            // The dictionary is keyed by GlobalConfig.GetSkillConfigKey(id, level).
            Dictionary<string, SkillConfig> skills = SkillConfig.ToDict(csv);

            // The row with no id is left out; the repeated id and level is logged and skipped.
            SkillConfig skill = Assert.Single(skills).Value;
            // The key built from SkillNames.Caster1Attack at level 1 finds the row whose id cell
            // is 204.
            Assert.Same(skill, skills[GlobalConfig.GetSkillConfigKey(SkillNames.Caster1Attack, 1)]);
            // The Order is 1, not 9: the first of the repeated rows is the one kept.
            Assert.Equal(1, skill.Order);
            Assert.Contains(GameHost.Log, l => l.StartsWith("Error") && l.Contains("重复行"));
            // 99 is no MovingType and is dropped.
            Assert.Equal(new[] { MovingType.Walk, MovingType.Fly }, skill.MovingTypes);
            Assert.Equal(new[] { "Wolf", "Bear" }, skill.Call);
            Assert.Equal(new[] { 0.5f, 1.25f }, skill.CallInterval);
            // Here an empty list cell gives an empty array, not null as in the scene and tower
            // readers.
            Assert.Empty(skill.CallAlive);
            // The "0\-9.8" cell gives the vector (0, -9.8).
            Assert.Equal(new Vector2(0, -9.8f), skill.Gravity);
            // BuffId is filled from the cell under the StateType header.
            Assert.Equal(new[] { 201, 224 }, skill.BuffId);
            Assert.Equal(new[] { TerrainType.道路 }, skill.ThrSkillTag);
            // The value is found under the header as the table spells it, "Probablily".
            Assert.Equal(0.25f, skill.Probability);
            // "1" reads as true, even though the row is shorter than the header.
            Assert.True(skill.PlayerCast);
            // An empty bullet name falls back to the skill's name.
            Assert.Equal(nameof(SkillNames.Caster1Attack), skill.BulletName);
        }

        // --- the shipped tables ------------------------------------------------------------------

        [Fact]
        public void LoadConfigReadsEveryTableAndTheBattleSceneIdsResolve()
        {
            GameHost.Reset();
            // LoadConfig is asynchronous. RunUntil drives frames until the task completes or the
            // limit passes, and GetResult then rethrows any exception from the load.
            Task load = GlobalConfig.LoadConfig();
            Assert.True(FrameDriver.RunUntil(() => load.IsCompleted, 10), "LoadConfig did not finish");
            load.GetAwaiter().GetResult();

            // Every public static field of GlobalConfig is treated as a table. The `as` cast gives
            // null for a field that is unset or is not a collection, so such a field fails the
            // check.
            foreach (FieldInfo table in typeof(GlobalConfig).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                ICollection rows = table.GetValue(null) as ICollection;
                Assert.True(rows != null, table.Name + " was not loaded");
                // No story-mode scene ships, so its talk table has no rows.
                if (table.Name != nameof(GlobalConfig.StoryModeTalkConfigs))
                {
                    Assert.True(rows.Count > 0, table.Name + " has no rows");
                }
            }

            Dictionary<string, SoldierConfig> soldiers = GlobalConfig.SoldierConfigs;
            foreach (BattleSceneConfig scene in GlobalConfig.BattleSceneConfigs)
            {
                foreach (string hero in scene.Heros)
                {
                    Assert.Contains(hero, GlobalConfig.HeroConfigs.Keys);
                    Assert.Contains(hero, soldiers.Keys);
                    // BattleWorld reads the hero's fifth talent for its player skill.
                    Assert.NotNull(GlobalConfig.GetHeroTalentConfig(hero, 5, 1));
                }
                // The wave table is loaded by the scene's SceneMapID, not by its SceneID.
                string waves = Addressables.LoadAssetAsync<TextAsset>($"Worlds/Battle/SoldierBuildConfigs/{scene.SceneMapID}.csv").WaitForCompletion().text;
                foreach (SoldierBuildConfig wave in SoldierBuildConfig.ToArray(waves))
                {
                    Assert.Contains(wave.SoldierID, soldiers.Keys);
                }
            }
            foreach (TowerConfig tower in GlobalConfig.TowerConfigs)
            {
                // An empty soldier cell gives a null list, so it is replaced with an empty array
                // before the two are joined.
                foreach (string soldier in (tower.TopSoldiers ?? new string[0]).Concat(tower.BottomSoldiers ?? new string[0]))
                {
                    Assert.Contains(soldier, soldiers.Keys);
                }
            }
            foreach (SoldierConfig soldier in soldiers.Values)
            {
                foreach (SkillNames id in soldier.Skill_IDs ?? new SkillNames[0])
                {
                    if (id == SkillNames.HeroExpStatistics)
                    {
                        continue; // runs with no config row: it turns WarnOnLoseConfig off
                    }
                    // Per the message below, GetSkillConfig returns the level-1 row of the skill.
                    SkillConfig skill = GlobalConfig.GetSkillConfig(id);
                    Assert.True(skill != null, soldier.SoldierType + " names skill " + (int)id + " that has no level-1 row");
                    // Every buff a skill names must exist in BuffIds.
                    Assert.All(skill.BuffId, buff => Assert.Contains(buff, GlobalConfig.BuffIds.Keys));
                }
            }

            // A new save's defaults point into the tables.
            GameRecordData record = new GameRecordData();
            Assert.Contains(record.CurrentHero, GlobalConfig.HeroConfigs.Keys);
            Assert.All(record.UnlockSoldiers, s => Assert.Contains(s, soldiers.Keys));
            // Each unlocked tower is a pair: x holds the TowerType value and y holds the level.
            Assert.All(record.UnlockTowers, t => Assert.Contains(GlobalConfig.TowerConfigs, c => (int)c.TowerType == t.x && c.Level == t.y));
        }

        // --- the save file -----------------------------------------------------------------------

        [Fact]
        public void SaveWritesTheRecordsAndLoadLocalDataReadsThemBack()
        {
            GameHost.Reset();
            GameRecordData record = new GameRecordData
            {
                MapSceneDatas = new List<MapSceneData> { new MapSceneData { SceneID = 1001, HP = 15, Mode = SceneMode.Hero, Star = 3 } }
            };
            // This adds to the defaults the constructor already placed in UnlockTowers; the check
            // further down expects this whole list back.
            record.UnlockTowers.Add(new Vector2Int(1, 2));
            record.TalentTree[4] = 1;
            // A fixed tick lets the loaded CreateTime be compared exactly.
            long tick = new DateTime(2024, 5, 1, 12, 0, 0).Ticks;
            GameRecordDatas.RecordDatas = new GameRecordDatas { Records = new List<GameRecordData> { record }, LanguageIndex = 2, MusicVolume = 0.7f, CreateTimeTick = tick };

            GameRecordDatas.Save();
            // Clearing the static means every value checked below must come from the file.
            GameRecordDatas.RecordDatas = null;
            GameRecordDatas.LoadLocalData();

            GameRecordDatas loaded = GameRecordDatas.RecordDatas;
            Assert.Equal(2, loaded.LanguageIndex);
            Assert.Equal(0.7f, loaded.MusicVolume);
            // CreateTime is derived from the saved CreateTimeTick.
            Assert.Equal(new DateTime(tick), loaded.CreateTime);
            GameRecordData back = Assert.Single(loaded.Records);
            Assert.Equal(1, back.Hero);
            Assert.Equal(15, back.MapSceneDatas[0].HP);
            // The loaded list replaces the defaults the constructor put in; it is not appended to.
            Assert.Equal(record.UnlockTowers, back.UnlockTowers);
            Assert.Equal(1, back.TalentTree[4]);
        }

        [Fact]
        public void ABrokenRecordFileStartsANewSave()
        {
            GameHost.Reset();
            // The file holds truncated JSON, so reading it cannot succeed.
            File.WriteAllText(GameRecordDatas.Path, "{ \"Records\": [ {");
            GameRecordDatas.RecordDatas = null;
            // This tick and the one read after the load bound the time that the new save is
            // stamped with.
            long before = DateTime.Now.Ticks;

            GameRecordDatas.LoadLocalData();

            // The broken file gives a new save with no records, not an exception.
            Assert.Empty(GameRecordDatas.RecordDatas.Records);
            Assert.InRange(GameRecordDatas.RecordDatas.CreateTimeTick, before, DateTime.Now.Ticks);
            Assert.Contains(GameHost.Log, l => l.StartsWith("Error"));
        }
    }
}
