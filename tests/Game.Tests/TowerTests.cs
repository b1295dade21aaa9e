using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EVLARO.Core.SpineAnimationCtrl;
using Worlds.Battle.Bullet;
using Worlds.Battle.Soldier;
using Worlds.Battle;
using Xunit;

namespace Game.Tests
{
    public class TowerTests
    {
        /// <summary>
        /// Starts the shipped level as BattleJobsTests does, with the towers' art: their soldiers'
        /// skill prefabs and shots, and skeletons whose build animation lets the soldiers out
        /// (BeBorn), as does the barracks' door (Open).
        /// </summary>
        private static BattleWorld Start()
        {
            return BattleJobsTests.Start(config: c =>
            {
                BattleTests.AddSkillPrefabs(SkillNames.Caster_Summon, SkillNames.Caster1Attack, SkillNames.Artillery1Attack, SkillNames.Archer_PrecisionShooting, SkillNames.Barracks_Shield);
                // The level-4 archers' attack is the archers' ArcherAttack.
                BattleTests.AddSkillPrefabs((SkillNames.Archer4Attack, typeof(Worlds.Battle.ArcherAttack)));
                // The mage's summon throws its footmen's bullet on a parabola.
                var bullet = new GameObject("SummonBullet");
                bullet.SetActive(false);
                bullet.AddComponent<ParabolaMoveComp>();
                BattleJobsTests.Prefab("Worlds/Battle/Skills/Caster_Summon.prefab").GetComponent<Caster_Summon>().BulltePrefab = bullet;
                // The mage and the bombardier loose their shots on the throw's Attack frame; the
                // mage's bolt flies straight, the shell on a parabola.
                foreach (var spine in new[] { "User_TD_M_1_01", "User_TD_P_1_01" })
                {
                    BattleJobsTests.Prefab("Battle/Spine/" + spine + ".prefab").transform.Find("spine").GetComponent<SpineAnimator>().Graphic.skeletonDataAsset = BattleTests.Skeleton(spine, BattleTests.Shots);
                }
                foreach (var (name, type, ballistic) in new[] { ("MagicBolt", typeof(Worlds.Battle.Bullet.Caster1Attack), BallisticType.Beline), ("Shell", typeof(Worlds.Battle.Bullet.Artillery1Attack), BallisticType.Parabola) })
                {
                    var prefab = BattleJobsTests.Prefab("OrbitPart/" + name + ".prefab");
                    ((BulletBase)prefab.AddComponent(type)).BallisticType = ballistic;
                    BattleTests.Unset(prefab);
                }
                foreach (var spine in GlobalConfig.TowerConfigs.Where(t => t.Level > 0).SelectMany(t => t.Spines).Distinct())
                {
                    BattleTests.TowerSpine(spine).skeletonDataAsset = BattleTests.Skeleton(spine, ("Building", "BeBorn"), ("Open", "BeBorn"));
                }
            });
        }

        [Fact]
        public void EachTypeIsUpgradedTo3ThenTo4Or5ForItsPriceWithTheBehaviourOfEachLevel()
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
                // Level 3 branches: its menu's first item makes level 4, its second level 5.
                foreach (int top in new[] { 4, 5 })
                {
                    BattleTests.Operate(tower, build);
                    BattleTests.Operate(tower, 0);
                    foreach (int level in new[] { 3, top })
                    {
                        float gold = data.Gold;
                        BattleTests.Operate(tower, level == 5 ? 1 : 0);
                        Assert.Equal((level, gold - prices[level - 3]), (tower.TowerLevel, data.Gold));
                        Assert.Equal(behaviours[level - 3], tower.TowerBehaviour.GetType());
                        var soldiers = tower.TopSoldiers.Concat(tower.BottomSoldiers);
                        Assert.True(FrameDriver.RunUntil(() => soldiers.Any() && soldiers.All(s => s != null && !s.IsDeath), 3), $"{tower.TowerType} {level} has no soldiers");
                        // Its soldiers hit harder than those of the level below, as its tip and row say.
                        var below = GlobalConfig.TowerConfigs.Single(c => c.TowerType == tower.TowerType && c.Level == level - 1);
                        var belowRow = GlobalConfig.SoldierConfigs[(below.TopSoldiers ?? below.BottomSoldiers)[0]];
                        Assert.True(soldiers.Max(s => (s.Config.NearPower + s.Config.FarPower).y) > (belowRow.NearPower + belowRow.FarPower).y, $"{tower.TowerType} {level} hits no harder");
                    }
                    BattleTests.Operate(tower, 4);
                    Assert.Equal(TowerType.Base, tower.TowerType);
                }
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
            // The tip names the skill by the key in Other and tells what the next level gives.
            var comps = GameObject.Find("BuildOperatePanel").GetComponent<BuildOperateComps>();
            var tip = new[] { comps.Tip_Top, comps.Tip_Bottom }.Single(t => t.Panel.activeSelf);
            Assert.Equal(("Summon", "Summon two footmen."), (tip.Name.text, tip.Info.text));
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

        [Fact]
        public void TheLevel4ArchersPrecisionShootingWidensTheirAim()
        {
            var world = Start();
            var data = world.Part<DataManager>();
            var tower = Build(world, 0, 4);
            var archers = tower.TopSoldiers;
            float range = archers[0].FarAttackRange;
            float gold = data.Gold;
            BattleTests.Operate(tower, 1);
            Assert.Equal((1, gold - 150), (tower.GetStrengthen(SkillNames.Archer_PrecisionShooting), data.Gold));
            // Buff 104: +10%, on both archers and on the alert their attack looks through.
            Assert.All(archers, a => Assert.Equal(range * 1.1f, a.FarAttackRange, 3));
            Assert.Equal(range * 1.1f, tower.transform.Find("Alert_Archer4Attack").GetComponent<AlertComponent>().Range, 3);
        }

        [Fact]
        public void TheBarracksShieldKeepsAStruckFootmanAliveOnceAndComesWithEachNewFootman()
        {
            var world = Start();
            var tower = Build(world, 2, 4);
            var footmen = tower.BottomSoldiers;
            Assert.True(FrameDriver.RunUntil(() => footmen.All(s => s != null), 3), "no footmen came out");
            BattleTests.Operate(tower, 1);
            var footman = footmen[0];
            Assert.NotNull(footman.skillManager.Get(SkillNames.Barracks_Shield));
            var enemy = BattleJobsTests.FirstEnemy(world);
            var strike = enemy.skillManager.Get(SkillNames.MeleeAttack_Offensive);
            void Strike()
            {
                var hit = strike.CreateBulletAttackData(BallisticType.None, footman);
                hit.PowerAddPercent = 1000;
                hit.GeneralAttack();
            }
            Strike();
            // The blow passes the guardsman's light armor (0.15) and leaves him 1 HP and the shield's
            // armor (buff 105); within its 20 s cooldown the next blow kills.
            Assert.Equal(1, footman.HP);
            Assert.True(footman.buffManager.HaveBuffId(105));
            Strike();
            Assert.True(footman.IsDeath);
            Time.timeScale = 4;
            Assert.True(FrameDriver.RunUntil(() => footmen[0] != null && footmen[0] != footman, 5), "no new footman came out");
            Assert.NotNull(footmen[0].skillManager.Get(SkillNames.Barracks_Shield));
        }

        [Fact]
        public void TheMagesBoltAndTheArtillerysShellHitTheEnemies()
        {
            var world = Start();
            var tower = world.Terrain.TowerBases[0];
            BattleTests.Operate(tower, 1);
            var enemy = BattleJobsTests.FirstEnemy(world);
            Assert.True(FrameDriver.RunUntil(() => enemy.HP < enemy.MaxHP, 8), "the mage never hit");
            BattleTests.Operate(tower, 4);
            BattleTests.Operate(tower, 3);
            Vector3? landed = null;
            world.Messenger.Add(BattleWorldMsgID.ArtilleryTowerAttack, p => landed ??= (Vector3)p);
            var hp = BattleJobsTests.Enemies(world).ToDictionary(e => e, e => e.HP);
            Assert.True(FrameDriver.RunUntil(() => landed != null, 8), "no shell landed");
            // It hurts the enemies within its 60 of where it lands.
            var hit = BattleJobsTests.Enemies(world).Where(e => e.HP < hp.GetValueOrDefault(e, e.MaxHP)).ToList();
            Assert.NotEmpty(hit);
            Assert.All(hit, e => Assert.True((e.transform.position - landed.Value).magnitude < 60));
        }

        [Fact]
        public void RallyMovesTheBarracksSoldiersToAClickOnTheRoadInItsRange()
        {
            var world = Start();
            var tower = world.Terrain.TowerBases[0];
            BattleTests.Operate(tower, 2);
            var soldiers = tower.BottomSoldiers;
            Assert.True(FrameDriver.RunUntil(() => soldiers.All(s => s != null), 3), "no footmen came out");
            var rally = tower.GroupAlear.transform;
            var start = rally.position;
            BattleTests.Operate(tower, 5);
            Assert.Equal(PositionOperateId.SoldierGroupMove, world.Part<PositionOperate>().CurrentConfig.ID);
            // Its range is an ellipse of 250 by 250 / 1.4 round the tower at (-100, 120), and the
            // road runs along y = 0: past the range, or off the road, a click is refused.
            foreach (var refused in new[] { new Vector3(150, 0, 0), new Vector3(-250, 100, 0) })
            {
                BattleJobsTests.ClickMap(refused);
                Assert.Equal(start, rally.position);
            }
            var point = new Vector3(-250, 0, 0);
            BattleJobsTests.ClickMap(point);
            Assert.True((rally.position - point).magnitude < 0.01f, "the rally point did not move");
            Assert.True(FrameDriver.RunUntil(() => soldiers.All(s => (s.transform.position - point).magnitude < 50), 5), "the footmen did not go to the rally point");
        }
    }
}
