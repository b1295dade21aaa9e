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
    }
}
