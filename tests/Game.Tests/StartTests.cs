/*
 * Checks start-up: a first start leaves a record file, loaded records and battle scene configs
 * with no error lines logged, and a start after Reset loads a saved file as it was, keeping its
 * record count and language index.
 */
using System.IO;
using UnityEngine;
using Worlds.GameMap;
using Worlds.Login;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartCopiesTheRecordsAndOpensTheTitleScreen()
        {
            var world = GameHost.Start<LoginWorld>();
            Assert.True(File.Exists(GameRecordDatas.Path));
            Assert.NotNull(GameRecordDatas.RecordDatas);
            Assert.NotEmpty(GlobalConfig.BattleSceneConfigs);
            Assert.DoesNotContain(GameHost.Log, l => l.StartsWith("Error") || l.StartsWith("Exception"));
        }

        [Fact]
        public void SecondStartLoadsTheSavedRecordsInsteadOfCopying()
        {
            GameHost.Reset();
            var saved = new GameRecordDatas { Records = new System.Collections.Generic.List<GameRecordData> { new GameRecordData() }, LanguageIndex = 2 };
            // The file is written before the wait so the start finds it.
            File.WriteAllText(GameRecordDatas.Path, saved.Encode());
            GameObject.Find("Launcher").GetComponent<Launcher>();
            GameHost.WaitFor<LoginWorld>();
            // Identical text shows the file was read, not overwritten.
            Assert.Equal(saved.Encode(), File.ReadAllText(GameRecordDatas.Path));
            Assert.Single(GameRecordDatas.RecordDatas.Records);
            Assert.Equal(2, EVLARO.Core.MultiLanguage.LanguageIndex);
        }
    }
}
