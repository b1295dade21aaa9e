using System;
using System.Linq;
using Spine;
using UnityEngine;
using Worlds.Battle;
using Xunit;

namespace Game.Tests
{
    public class SpecialTowerTests
    {
        /// <summary>
        /// Starts the shipped level from the map as BattleJobsTests does, with what the special
        /// towers' art holds: the bean tower's build animation lets its soldier out (BeBorn), the
        /// water barracks' door animation lets its soldiers out, and the dragon inn's "BeBorn" bone
        /// stands 40 under it.
        /// </summary>
        private static BattleWorld Start(Action<TerrainComps> terrain = null)
        {
            return BattleJobsTests.StartFromMap(0, c =>
            {
                BattleTests.TowerSpine("Tower_BeanSoldier1").skeletonDataAsset = BattleTests.Skeleton("Tower_BeanSoldier1", ("Building", "BeBorn"));
                BattleTests.TowerSpine("Tower_ShuiBing1").skeletonDataAsset = BattleTests.Skeleton("Tower_ShuiBing1", ("Open", "BeBorn"));
                var inn = BattleTests.Skeleton("Tower_DragonInn1");
                var data = inn.GetSkeletonData(false);
                data.Bones.Add(new BoneData(data.Bones.Count, "BeBorn", data.Bones.Items[0]) { Y = -40 });
                BattleTests.TowerSpine("Tower_DragonInn1").skeletonDataAsset = inn;
            }, terrain);
        }

        /// <summary>One more tower slot of the scene, of this type and level.</summary>
        private static TowerBase Slot(TerrainComps terrain, float x, float y, TowerType type = TowerType.Base, int level = 0)
        {
            var tower = BattleTests.Slot(terrain.gameObject, x, y);
            (tower.TowerType, tower.TowerLevel) = (type, level);
            terrain.TowerBases = terrain.TowerBases.Append(tower).ToArray();
            return tower;
        }

        /// <summary>The level's tower slot beside the road, placed by its scene as this tower at level 1.</summary>
        private static TowerBase Place(TerrainComps terrain, TowerType type)
        {
            var tower = terrain.TowerBases[0];
            (tower.TowerType, tower.TowerLevel) = (type, 1);
            return tower;
        }

        [Fact]
        public void TheScenesNpcTowersAndBeanTowerStartWithTheirSoldiers()
        {
            TowerBase outlaws = null, liangGe = null, beans = null;
            var world = Start(t =>
            {
                outlaws = Slot(t, 100, 500, TowerType.QFDY, 1);
                liangGe = Slot(t, 300, 500, TowerType.LiangGe, 1);
                beans = Place(t, TowerType.BeanSoldier);
            });
            foreach (var npc in new[] { outlaws, liangGe })
            {
                Assert.IsType<NPCTowerBehaviour>(npc.TowerBehaviour);
                Assert.True(npc.TopSoldiers.Single().IsOnTower);
            }
            Assert.Equal(typeof(GeneralTowerBehaviour), beans.TowerBehaviour.GetType());
            Assert.Equal("弓箭手1", beans.TopSoldiers.Single().Config.SoldierType);
            var enemy = BattleJobsTests.FirstEnemy(world);
            Assert.True(FrameDriver.RunUntil(() => enemy.HP < enemy.MaxHP, 6), "the bean soldier never hit");
        }

        /// <summary>The soldier of this tower standing at its rally point (with its place in the group).</summary>
        private static bool AtRally(TowerBase tower, SoldierBase soldier)
        {
            var rally = tower.transform.localPosition + tower.GroupAlear.transform.localPosition + soldier.MoveEndOffset;
            return (soldier.LocalPos - rally).magnitude < 2;
        }

        [Fact]
        public void TheDragonInnHiresUpToThreeSoldiersAtItsBeBornBoneAndLetsThemGoWhenSold()
        {
            TowerBase inn = null;
            var world = Start(t => inn = Place(t, TowerType.DragonInn));
            var data = world.Part<DataManager>();
            Assert.IsType<YongBingTowerBehaviour>(inn.TowerBehaviour);
            var born = new System.Collections.Generic.List<Vector3>();
            world.Messenger.Add(BattleWorldMsgID.Soldier_Create, s => born.Add(((SoldierBase)s).LocalPos));
            BattleTests.Operate(inn, 0);
            Assert.Equal(350f, data.Gold);
            var first = inn.BottomSoldiers.Single();
            Assert.Equal(("步兵1", inn.transform.position + new Vector3(0, -40, 0)), (first.Config.SoldierType, born.Single()));
            Assert.True(FrameDriver.RunUntil(() => AtRally(inn, first), 5), "the hire did not go to the rally point");
            BattleTests.Operate(inn, 0);
            BattleTests.Operate(inn, 0);
            // Three are laid out as a group of three; a fourth is refused.
            Assert.Equal((3, 250f), (inn.BottomSoldiers.Count, data.Gold));
            Assert.Equal(BarracksTowerBehaviour.GetMoveEndOffset(3, 0), first.MoveEndOffset);
            BattleTests.Operate(inn, 0);
            Assert.Equal((3, 250f), (inn.BottomSoldiers.Count, data.Gold));
            // A killed hire leaves the group and can be hired again.
            first.OnDeath(-1);
            Assert.Equal(2, inn.BottomSoldiers.Count);
            Assert.True(inn.TowerBehaviour.ItemActive(world.Part<BuildOperate>()[TowerType.DragonInn, 1][0]));
            // Sold, the inn lets its hires go and gives back all it took.
            var hires = inn.BottomSoldiers.ToList();
            BattleTests.Operate(inn, 4);
            Assert.Equal((TowerType.Base, 400f), (inn.TowerType, data.Gold));
            Assert.True(hires.All(s => s.IsDeath) && inn.BottomSoldiers.Count == 0);
        }

        [Fact]
        public void TheSkillTowerCastsOnTheRoadForGoldThenCoolsDownThatSkillAlone()
        {
            TowerBase tower = null;
            var world = Start(t => tower = Place(t, TowerType.JiNeng));
            var data = world.Part<DataManager>();
            var items = world.Part<BuildOperate>()[TowerType.JiNeng, 1];
            var enemy = BattleJobsTests.FirstEnemy(world);
            FrameDriver.RunUntil(() => enemy.transform.position.x > -250, 5);
            BattleTests.Operate(tower, 0);
            // Off the road (the skill's ThrSkillTag) the click is refused and costs nothing; on it
            // the cast costs 30 (what the tower took in counts it).
            BattleJobsTests.ClickMap(enemy.transform.position + new Vector3(0, 300, 0));
            Assert.Equal((400f, 0), (data.Gold, tower.Gold));
            // Read before the click's frames, so the cast's own time is never earlier.
            float cast = world.WorldTime;
            BattleJobsTests.ClickMap(enemy.transform.position);
            Assert.Equal(30, tower.Gold);
            Assert.True(FrameDriver.RunUntil(() => enemy.HP < enemy.MaxHP, 2), "the fire did not strike");
            // Cooling down (10 s of world time), it is refused; the tower's other skill is not.
            Assert.False(tower.TowerBehaviour.ItemActive(items[0]));
            Assert.True(tower.TowerBehaviour.ItemActive(items[1]));
            BattleTests.Operate(tower, 0);
            BattleJobsTests.ClickMap(world.Terrain.transform.Find("Road").position);
            Assert.Equal(30, tower.Gold);
            Time.timeScale = 8;
            Assert.True(FrameDriver.RunUntil(() => tower.TowerBehaviour.ItemActive(items[0]), 3), "the cooldown did not end");
            Assert.InRange(world.WorldTime - cast, 10, 11);
        }

        [Fact]
        public void TheWaterBarracksLetsOutThreeSoldiersAndRalliesThemOnTheRoad()
        {
            TowerBase barracks = null;
            Start(t => barracks = Place(t, TowerType.ShuiBing));
            Assert.IsType<BarracksTowerBehaviour>(barracks.TowerBehaviour);
            Assert.True(FrameDriver.RunUntil(() => barracks.BottomSoldiers.All(s => s != null), 2), "no soldiers came out");
            var soldiers = barracks.BottomSoldiers.ToList();
            Assert.Equal(3, soldiers.Count);
            var point = new Vector3(-200, 0, 0);
            BattleTests.Operate(barracks, 5);
            BattleJobsTests.ClickMap(point);
            Assert.True((barracks.GroupAlear.transform.position - point).magnitude < 1, "the rally point did not move");
            Assert.True(FrameDriver.RunUntil(() => soldiers.All(s => AtRally(barracks, s)), 5), "the soldiers did not rally");
        }

        [Fact]
        public void TheWindTowersRingBuffsTheTowersAroundItForItsTimeAndHoldsBothSkillsInItsCooldown()
        {
            TowerBase near = null, far = null, wind = null;
            var world = Start(t =>
            {
                near = Slot(t, 0, 120);
                far = Slot(t, 300, 120);
                wind = Place(t, TowerType.LuoMaYiFeng);
            });
            var data = world.Part<DataManager>();
            BattleTests.Operate(far, 0);
            BattleTests.Operate(wind, 0);
            Assert.Equal(290f, data.Gold);
            // A tower built inside the ring (150 round the wind tower) after the cast gets it too.
            BattleTests.Operate(near, 0);
            Assert.True(near.TopSoldiers.Count == 2 && near.TopSoldiers.All(s => s.buffManager.HaveBuffId(1019)));
            Assert.DoesNotContain(far.TopSoldiers, s => s.buffManager.HaveBuffId(1019));
            // The last cast's cooldown (20 s) holds the other skill too.
            var items = world.Part<BuildOperate>()[TowerType.LuoMaYiFeng, 1];
            Assert.False(wind.TowerBehaviour.ItemActive(items[1]));
            BattleTests.Operate(wind, 1);
            Assert.Equal(220f, data.Gold);
            // The buff keeps 10 s of world time.
            Time.timeScale = 8;
            Assert.True(FrameDriver.RunUntil(() => !near.TopSoldiers.Any(s => s.buffManager.HaveBuffId(1019)), 3), "the ring outlasted its buff");
        }

        [Fact]
        public void TheFlowerFairiesBuffEveryDefenderOffTheTowersAndCountAnEasterEgg()
        {
            TowerBase archers = null, flowers = null;
            var world = Start(t =>
            {
                archers = Slot(t, 300, 120);
                flowers = Place(t, TowerType.FlowerGirls);
            });
            BattleTests.Operate(archers, 0);
            BattleTests.Operate(flowers, 0);
            Assert.Equal(280f, world.Part<DataManager>().Gold);
            Assert.True(world.Part<Hero>().Heros[0].buffManager.HaveBuffId(1013));
            Assert.DoesNotContain(archers.TopSoldiers, s => s.buffManager.HaveBuffId(1013));
            var record = Worlds.GameMap.GameRecordDatas.RecordDatas.Records[world.RecordDataIndex];
            Assert.Equal(1, record.ScoreRecord.EasterEggs.Single(e => e.EasterEggId == 20).Count);
        }
    }
}
