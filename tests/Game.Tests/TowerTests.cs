using System;
using System.Linq;
using UnityEngine;
using Spine.Unity;
using Worlds.Battle;
using Xunit;

namespace Game.Tests
{
    public class TowerTests
    {
        /// <summary>
        /// Starts the shipped level as BattleJobsTests does, with the towers' skeleton art: every
        /// tower's build animation lets its soldiers out (BeBorn), and so does the barracks' door
        /// (Open).
        /// </summary>
        private static BattleWorld Start()
        {
            return BattleJobsTests.Start(config: c =>
            {
                foreach (var spine in GlobalConfig.TowerConfigs.Where(t => t.Level > 0).SelectMany(t => t.Spines).Distinct())
                {
                    var graphic = BattleJobsTests.Prefab("Battle/Spine/" + spine + ".prefab").transform.GetChild(0).GetComponent<SkeletonGraphic>();
                    graphic.skeletonDataAsset = BattleTests.Skeleton(spine, ("Building", "BeBorn"), ("Open", "BeBorn"));
                }
            });
        }

        [Fact]
        public void EachTypeIsUpgradedToLevel5ForItsPriceWithTheBehaviourOfEachLevel()
        {
            var world = Start();
            var data = world.Part<DataManager>();
            var tower = world.Terrain.TowerBases[0];
            data.GoldAddition(10000);
            var chains = new (int build, int[] prices, Type[] behaviours)[]
            {
                (0, new[] { 160, 230, 300 }, new[] { typeof(ArcherTowerBehaviour), typeof(ArcherTowerBehaviour), typeof(ArcherTowerBehaviour) }),
                (1, new[] { 240, 320, 400 }, new[] { typeof(GeneralTowerBehaviour), typeof(CasterTower4Behaviour), typeof(GeneralTowerBehaviour) }),
                (2, new[] { 160, 230, 300 }, new[] { typeof(BarracksTowerBehaviour), typeof(BarracksTowerBehaviour), typeof(BarracksTowerBehaviour) }),
                (3, new[] { 320, 400, 480 }, new[] { typeof(GeneralTowerBehaviour), typeof(ArtilleryTower4Behaviour), typeof(ArtilleryTower5Behaviour) }),
            };
            foreach (var (build, prices, behaviours) in chains)
            {
                BattleTests.Operate(tower, build);
                BattleTests.Operate(tower, 0);
                for (int level = 3; level <= 5; level++)
                {
                    float gold = data.Gold;
                    BattleTests.Operate(tower, 0);
                    Assert.Equal((level, gold - prices[level - 3]), (tower.TowerLevel, data.Gold));
                    Assert.Equal(behaviours[level - 3], tower.TowerBehaviour.GetType());
                    var soldiers = tower.TopSoldiers.Concat(tower.BottomSoldiers);
                    Assert.True(FrameDriver.RunUntil(() => soldiers.Any() && soldiers.All(s => s != null && !s.IsDeath), 3), $"{tower.TowerType} {level} has no soldiers");
                }
                BattleTests.Operate(tower, 4);
                Assert.Equal(TowerType.Base, tower.TowerType);
            }
            Assert.DoesNotContain(GameHost.Log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
        }
    }
}
