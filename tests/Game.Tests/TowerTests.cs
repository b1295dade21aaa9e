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
                // The mage's summon throws its footmen's bullet on a parabola.
                BattleJobsTests.AddSkillPrefabs(SkillNames.Caster_Summon);
                var bullet = new GameObject("SummonBullet");
                bullet.SetActive(false);
                bullet.AddComponent<ParabolaMoveComp>();
                BattleJobsTests.Prefab("Worlds/Battle/Skills/Caster_Summon.prefab").GetComponent<Caster_Summon>().BulltePrefab = bullet;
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

        /// <summary>Builds a tower from the menu's build position and upgrades it to this level.</summary>
        private static TowerBase Build(BattleWorld world, int position, int level)
        {
            var tower = world.Terrain.TowerBases[0];
            world.Part<DataManager>().GoldAddition(10000);
            BattleTests.Operate(tower, position);
            for (int i = 1; i < level; i++)
            {
                BattleTests.Operate(tower, 0);
            }
            return tower;
        }

        [Fact]
        public void StrengtheningChargesThePriceOfEachLevelUpToTheCapAndNeedsTheGold()
        {
            var world = Start();
            var data = world.Part<DataManager>();
            var tower = Build(world, 1, 4);
            data.GoldAddition(200 - data.Gold);
            // Caster_Summon: 150, 200 and 250 for levels 1 to 3; the last price (300) is only the cap's.
            BattleTests.Operate(tower, 1);
            Assert.Equal((1, 50f), (tower.GetStrengthen(SkillNames.Caster_Summon), data.Gold));
            Assert.Single(tower.BottomSoldiers);
            BattleTests.Operate(tower, 1);
            Assert.Equal((1, 50f), (tower.GetStrengthen(SkillNames.Caster_Summon), data.Gold));
            data.GoldAddition(1000);
            BattleTests.Operate(tower, 1);
            BattleTests.Operate(tower, 1);
            Assert.Equal((3, 600f), (tower.GetStrengthen(SkillNames.Caster_Summon), data.Gold));
            Assert.Equal(3, tower.BottomSoldiers.Count);
            BattleTests.Operate(tower, 1);
            Assert.Equal((3, 600f), (tower.GetStrengthen(SkillNames.Caster_Summon), data.Gold));
            // The mage has learnt the summon at the tower's level.
            Assert.Equal(3, tower.TopSoldiers[0].skillManager.Get(SkillNames.Caster_Summon).Level);
            // It throws them to the tower's rally point one after another.
            Assert.True(FrameDriver.RunUntil(() => tower.BottomSoldiers.All(s => s != null), 10), "the mage summoned no footmen");
            Assert.Equal("步兵1", tower.BottomSoldiers[0].Config.SoldierType);
        }
    }
}
