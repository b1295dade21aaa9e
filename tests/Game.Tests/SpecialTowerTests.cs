using System;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;
using Worlds.Battle;
using Xunit;

namespace Game.Tests
{
    public class SpecialTowerTests
    {
        /// <summary>
        /// Starts the shipped level as BattleJobsTests does, with what the special towers' art
        /// holds: the bean tower's build animation lets its soldier out (BeBorn), the water
        /// barracks' door animation lets its soldiers out, and the dragon inn's "BeBorn" bone
        /// stands 40 under it.
        /// </summary>
        private static BattleWorld Start(Action<TerrainComps> terrain = null)
        {
            return BattleJobsTests.Start(c =>
            {
                Spine("Tower_BeanSoldier1").skeletonDataAsset = BattleTests.Skeleton("Tower_BeanSoldier1", ("Building", "BeBorn"));
                Spine("Tower_ShuiBing1").skeletonDataAsset = BattleTests.Skeleton("Tower_ShuiBing1", ("Open", "BeBorn"));
                var inn = BattleTests.Skeleton("Tower_DragonInn1");
                var data = inn.GetSkeletonData(false);
                data.Bones.Add(new BoneData(data.Bones.Count, "BeBorn", data.Bones.Items[0]) { Y = -40 });
                Spine("Tower_DragonInn1").skeletonDataAsset = inn;
            }, terrain);
        }

        private static SkeletonGraphic Spine(string tower)
        {
            return BattleJobsTests.Prefab("Battle/Spine/" + tower + ".prefab").transform.GetChild(0).GetComponent<SkeletonGraphic>();
        }

        /// <summary>A second tower slot of the scene, of this type and level.</summary>
        private static TowerBase Slot(TerrainComps terrain, float x, float y, TowerType type = TowerType.Base, int level = 0)
        {
            var tower = BattleTests.Slot(terrain.gameObject, x, y);
            (tower.TowerType, tower.TowerLevel) = (type, level);
            terrain.TowerBases = terrain.TowerBases.Append(tower).ToArray();
            return tower;
        }

        [Fact]
        public void TheScenesNpcTowersAndABeanTowerBuiltOnThePlotStartWithTheirSoldiers()
        {
            TowerBase outlaws = null, liangGe = null;
            var world = Start(t =>
            {
                outlaws = Slot(t, 100, 500, TowerType.QFDY, 1);
                liangGe = Slot(t, 300, 500, TowerType.LiangGe, 1);
            });
            foreach (var npc in new[] { outlaws, liangGe })
            {
                Assert.IsType<NPCTowerBehaviour>(npc.TowerBehaviour);
                Assert.True(npc.TopSoldiers.Single().IsOnTower);
            }
            var plot = world.Terrain.TowerBases[0];
            BattleTests.Operate(plot, 7);
            Assert.Equal((TowerType.BeanSoldier, 310f), (plot.TowerType, world.Part<DataManager>().Gold));
            Assert.Equal(typeof(GeneralTowerBehaviour), plot.TowerBehaviour.GetType());
            Assert.Equal("弓箭手1", plot.TopSoldiers.Single().Config.SoldierType);
        }
    }
}
