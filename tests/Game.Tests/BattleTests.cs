using System;
using System.Collections.Generic;
using System.Linq;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Worlds.Battle.Soldier;
using UnityEngine.SceneManagement;
using PelneVik;
using Spine;
using Spine.Unity;
using EVLARO.Core.SpineAnimationCtrl;
using Worlds.Battle.Cart;
using Worlds.Battle.Bullet;
using Worlds.Battle;
using Worlds.GameMap;
using Worlds.Login;
using Xunit;

namespace Game.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// Starts the shipped level (SceneID 1001) the way the map's start does, with a record that
        /// `change` may set as the map left it, and, when ready, runs until its world update has
        /// begun.
        /// </summary>
        internal static BattleWorld StartBattle(bool ready = true, Action<GameRecordData> change = null)
        {
            var login = GameHost.Start<LoginWorld>();
            // A fresh record holding the hero record that the map's hero panel adds for the
            // current hero.
            var record = new GameRecordData { MapSceneDatas = new List<MapSceneData>() };
            record.GetHeroRecord(record.CurrentHero);
            change?.Invoke(record);
            GameRecordDatas.RecordDatas.Records.Add(record);
            var config = Array.Find(GlobalConfig.BattleSceneConfigs, c => c.SceneID == 1001);
            SetUpPrefabs();
            SceneManager.sceneLoaded += SetUpScene;
            login.Destroy();
            new BattleWorld().Create(config, record.CurrentHero, GameRecordDatas.RecordDatas.Records.Count - 1, false);
            var world = GameHost.WaitFor<BattleWorld>();
            // Its clock has run: a wave called at world time 0 never starts.
            Assert.True(!ready || FrameDriver.RunUntil(() => world.WorldTime > 0, 10), "the battle's world update never started");
            return world;
        }

        /// <summary>
        /// Gives the art-less placeholder prefabs what their prefab files hold: the soldier base is
        /// a UI object saved inactive with its collider and render order on the root (its other
        /// parts it adds itself).
        /// </summary>
        internal static void SetUpPrefabs()
        {
            var soldier = Addressables.LoadAssetAsync<GameObject>("Worlds/Battle/SoldierConfigs/SoldierBase").WaitForCompletion();
            soldier.IsPlaceholder = false;
            soldier.SetActive(false);
            soldier.AddComponent<RectTransform>();
            var body = soldier.AddComponent<SoldierBase>();
            body.circleCollider2D = soldier.AddComponent<CircleCollider2D>();
            body.battleRenderHeight = soldier.AddComponent<BattleRenderHeight>();

            // The hero panel's portrait list holds the main hero's portrait and nothing else.
            var heroPanel = Addressables.LoadAssetAsync<GameObject>("Worlds/Battle/Hero/Panel").WaitForCompletion();
            var heroList = heroPanel.GetComponent<HeroPanelComps>().BtnList;
            heroList.GetChild(0).GetComponent<HeroPanelItemComp>();
            heroList.GetChild(0).GetComponent<Button>();
            Settle(heroList.gameObject);

            // Skeleton art: the towers' build animation lets the soldiers out (BeBorn) and the
            // archers' shots leave the bow on the Attack frame.
            foreach (string tower in new[] { "Tower_Archer1", "Tower_Archer2" })
            {
                TowerSpine(tower).skeletonDataAsset = Skeleton(tower, ("Building", "BeBorn"));
            }
            // A soldier's spine prefab: its animator and graphic; the click outline comes later.
            foreach (var config in GlobalConfig.SoldierConfigs.Values)
            {
                var prefab = Prefab("Battle/Spine/" + config.SpineAnimAsset);
                var spine = prefab.transform.Find("spine").GetComponent<SpineAnimator>();
                if (spine.SpineAnimBound != null)
                {
                    UnityEngine.Object.DestroyImmediate(spine.SpineAnimBound.gameObject);
                }
                spine.Graphic.skeletonDataAsset = Skeleton(config.SpineAnimAsset, config.SpineAnimAsset.StartsWith("User_TD_A_") ? Shots : new (string, string)[0]);
                Settle(prefab);
            }

            // A soldier's and a tower soldier's alert: the ellipse trigger with the collider it replaces.
            foreach (string alert in new[] { "AlertComponent", "SoldierAlert" })
            {
                var prefab = Prefab("Battle/Comp/" + alert);
                prefab.AddComponent<EllipseCollider2D>();
                prefab.GetComponent<AlertComponent>();
                prefab.AddComponent<PolygonCollider2D>().isTrigger = true;
                Settle(prefab);
            }

            // A soldier's click outline: a polygon that follows the skeleton's bounding box.
            var bound = Prefab("Battle/Comp/Bound");
            bound.AddComponent<BoundingBoxFollowerGraphic>();
            bound.AddComponent<PolygonCollider2D>().isTrigger = true;
            bound.AddComponent<BoneFollowerGraphic>();
            bound.AddComponent<SpineAnimBoundImage>();
            bound.GetComponent<SpineAnimBound>();
            Settle(bound);

            // A soldier's selection ring: each side's ring in its three sizes.
            var ring = Prefab("Battle/Comp/SelectAperture");
            foreach (string side in new[] { "Defender", "Offensive" })
            {
                foreach (string size in new[] { "1", "2", "3" })
                {
                    ring.transform.Find(side + "/" + size);
                }
            }
            Settle(ring);

            // The archers' arrow flies on a parabola.
            var arrow = Prefab("OrbitPart/Arrow");
            arrow.AddComponent<BulletBase>().BallisticType = BallisticType.Parabola;
            Unset(arrow);

            // The skill prefab list: each skill is a prefab holding the skill class of its name.
            SkillPrefabList.SetValue(Addressables.LoadAssetAsync<SkillPrefabs>("Worlds/Battle/SkillPrefabs").WaitForCompletion(), new SkillPrefab[0]);
            AddSkillPrefabs(SkillNames.MeleeAttack_Defender, SkillNames.MeleeAttack_Offensive, SkillNames.ArcherAttack, SkillNames.AttackedChar_1);
        }

        private static readonly System.Reflection.FieldInfo SkillPrefabList = typeof(SkillPrefabs).GetField("_skillPrefabs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        /// <summary>Adds to the skill prefab list a prefab per skill, holding the skill class of its name.</summary>
        internal static void AddSkillPrefabs(params SkillNames[] ids)
        {
            AddSkillPrefabs(ids.Select(id => (id, typeof(SkillComp).Assembly.GetType("Worlds.Battle." + id))).ToArray());
        }

        /// <summary>Adds to the skill prefab list a prefab per skill, holding the skill class given.</summary>
        internal static void AddSkillPrefabs(params (SkillNames id, Type type)[] ids)
        {
            var skills = Addressables.LoadAssetAsync<SkillPrefabs>("Worlds/Battle/SkillPrefabs").WaitForCompletion();
            var list = ((SkillPrefab[])SkillPrefabList.GetValue(skills)).ToList();
            foreach (var (id, type) in ids)
            {
                var prefab = Prefab("Worlds/Battle/Skills/" + id);
                prefab.AddComponent(type);
                Unset(prefab);
                list.Add(new SkillPrefab { ID = id, Prefab = prefab });
            }
            SkillPrefabList.SetValue(skills, list.ToArray());
        }

        /// <summary>The skeleton graphic of this tower's spine prefab.</summary>
        internal static SkeletonGraphic TowerSpine(string tower)
        {
            return Prefab("Battle/Spine/" + tower).transform.GetChild(0).GetComponent<SkeletonGraphic>();
        }

        /// <summary>A far attack's throw animations, in each direction, loosing the shot on their Attack frame.</summary>
        internal static readonly (string, string)[] Shots = (from n in new[] { 1, 2 } from dir in new[] { "S", "SL", "SR", "FL", "FR", "BL", "BR" } select ($"General/AttackThrow{n}_{dir}", "Attack")).ToArray();

        private static GameObject Prefab(string key)
        {
            return Addressables.LoadAssetAsync<GameObject>(key + ".prefab").WaitForCompletion();
        }

        /// <summary>
        /// A skeleton whose named animations last 0.3 s and fire one event at 0.1 s; it answers
        /// other names with empty animations.
        /// </summary>
        internal static SkeletonDataAsset Skeleton(string name, params (string anim, string evt)[] anims)
        {
            var asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            asset.name = name;
            var data = asset.GetSkeletonData(false);
            foreach (var (anim, evt) in anims)
            {
                var timeline = new EventTimeline(1);
                timeline.SetFrame(0, new Spine.Event(0.1f, new EventData(evt)));
                data.Animations.Add(new Spine.Animation(anim, new ExposedList<Timeline> { timeline }, 0.3f));
            }
            return asset;
        }

        /// <summary>
        /// What the level's scene file holds, set up when the battle scene loads: a camera showing
        /// 1920x1080 units, one road (path0_0) from x -400 to the defensive core at x 200 with its
        /// road tip and road area, one tower slot beside it, a hero start point and the cart's two guard points
        /// away from the road, and no story chain.
        /// </summary>
        internal static void SetUpScene(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= SetUpScene;
            Camera.main.orthographicSize = 540;
            var terrain = GameObject.Find("Canvas/terrain");
            terrain.IsPlaceholder = false;
            terrain.AddComponent<RectTransform>();
            var comps = terrain.AddComponent<TerrainComps>();

            comps.OffensivePaths = Child(terrain, "OffensivePaths", 0, 0).transform;
            var path = Child(comps.OffensivePaths.gameObject, "path0_0", 0, 0).AddComponent<CurvyPath>();
            foreach (float x in new[] { -400f, 200f })
            {
                var item = Child(path.gameObject, "point", x, 0).AddComponent<CurvyItem>();
                item.vectorPoint = item.vectorPoint2 = item.transform.position;
            }
            var roads = Child(terrain, "SoldierRoadManager", 0, 0);
            comps.soldierRoadManager = roads.AddComponent<SoldierRoadManager>();
            comps.soldierRoadManager.ArrowPanel = Child(roads, "ArrowPanel", 0, 0).transform;
            var tip = Child(roads, "road0", 0, 0).AddComponent<CurvyPathTip>();
            tip.Lines.Add(0);
            tip.curvyPath = path;

            var road = Child(terrain, "Road", -100, 0);
            road.AddComponent<TerrainTypeComp>();
            var roadArea = road.AddComponent<BoxCollider2D>();
            roadArea.size = new Vector2(640, 80);
            roadArea.isTrigger = true;

            var core = Child(terrain, "DefensiveCore", 200, 0);
            core.AddComponent<DefensiveCore>();
            var coreCollider = core.AddComponent<CircleCollider2D>();
            coreCollider.radius = 40;
            coreCollider.isTrigger = true;
            comps.DefeniveCores = new[] { core.transform };

            comps.TowerBases = new[] { Slot(terrain, -100, 120) };

            comps.HeroStartPoints = new[] { Child(terrain, "HeroStart", 700, 450).transform };
            var cart = Child(terrain, "Cart", 800, 450);
            comps.CartBases = cart.AddComponent<CartBase>();
            for (int i = 0; i < 2; i++)
            {
                var guard = Child(cart, "GuardPoint" + i, 80 * i - 40, -50).AddComponent<GuardPoint>();
                guard.Select = Child(guard.gameObject, "Select", 0, 0);
                foreach (string marker in new[] { "CanMove", "Common", "Here" })
                {
                    Child(guard.Select, marker, 0, 0);
                }
                comps.CartBases.GuardPoints.Add(guard);
            }
            comps.OffensiveSummonPoints = comps.OffensiveSummonSecondPoints = new Transform[0];
            comps.Flags = new GameObject[0];
            comps.HideRoads = new List<HideRoadComps>();
            comps.Landmines = new Landmine[0];
            SceneSettings?.Invoke(comps);
            SceneSettings = null;
        }

        /// <summary>A tower slot of the scene file; its rally point and base image are what the placeholder rule fills in.</summary>
        internal static TowerBase Slot(GameObject terrain, float x, float y)
        {
            var slot = Child(terrain, "TowerBase", x, y);
            slot.SetActive(false);
            slot.IsPlaceholder = true;
            var tower = slot.AddComponent<TowerBase>();
            Settle(slot);
            slot.AddComponent<BattleRenderHeight>();
            tower.GroupAlear.transform.localPosition = new Vector3(0, -120, 0);
            tower.GroupAlear.gameObject.AddComponent<PolygonCollider2D>().isTrigger = true;
            tower.Landform = Landform.ChangAn;
            slot.SetActive(true);
            return tower;
        }

        /// <summary>A test's own settings of the level's scene file, for the next scene set up.</summary>
        internal static Action<TerrainComps> SceneSettings;

        private static GameObject Child(GameObject parent, string name, float x, float y)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>
        /// Leaves a filled placeholder prefab's data fields as filled and its object references
        /// unset (None), as a prefab file whose references were not assigned.
        /// </summary>
        internal static void Unset(GameObject prefab)
        {
            foreach (Transform child in prefab.transform)
            {
                UnityEngine.Object.DestroyImmediate(child.gameObject);
            }
            Settle(prefab);
        }

        /// <summary>Makes a placeholder and its children plain objects, as a finished scene holds them.</summary>
        internal static void Settle(GameObject go)
        {
            go.IsPlaceholder = false;
            foreach (Transform child in go.transform)
            {
                Settle(child.gameObject);
            }
        }

        private static List<SoldierBase> Enemies(BattleWorld world)
        {
            return world.Part<DataManager>().Soldiers.Values.Where(s => s != null && s.Faction == Faction.Offensive).ToList();
        }

        /// <summary>Clicks the tower, then the build panel's item at this position.</summary>
        internal static void Operate(TowerBase tower, int position)
        {
            EventSystem.Click(tower.gameObject);
            var items = GameObject.Find("BuildOperatePanel").GetComponent<BuildOperateComps>().Items;
            EventSystem.Click(items.GetChild(position).GetChild(0).gameObject);
            FrameDriver.RunFor(0.5f);
        }

        /// <summary>Builds an archer tower and upgrades it to level 2 (180 gold).</summary>
        private static TowerBase BuildArchers(BattleWorld world)
        {
            var tower = world.Terrain.TowerBases[0];
            Operate(tower, 0);
            Operate(tower, 0);
            return tower;
        }

        /// <summary>Calls the first wave as its button does and waits for its first soldier.</summary>
        private static SoldierBase FirstEnemy(BattleWorld world)
        {
            world.Messenger.Broadcast(BattleWorldMsgID.SoldierBuilder_Start, Vector3.zero);
            Assert.True(FrameDriver.RunUntil(() => Enemies(world).Count > 0, 3), "no soldier spawned");
            return Enemies(world)[0];
        }

        [Fact]
        public void OpeningLoadsThePartsAndStartsTheWorldUpdate()
        {
            var world = StartBattle();
            var data = world.Part<DataManager>();
            Assert.Equal((20, 400f), (data.HP, data.Gold));
            Assert.NotNull(BattleWorld.GlobalConfig);
            Assert.True(world.Part<SoldierBuilderManager>().Enabled && world.Part<BuildOperate>().Enabled && world.Part<TowerManage>().Enabled && world.Part<BossBloodStrip>().Enabled);
            int loaded = GameHost.Log.FindIndex(l => l.Contains("SceneLoading 结束"));
            Assert.True(loaded >= 0 && GameHost.Log.FindIndex(l => l.Contains("GameReadyComplete")) > loaded);
            Assert.DoesNotContain(GameHost.Log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
        }

        [Fact]
        public void WavesSpawnOnTimeWalkTheRoadAndCostHpAtTheCore()
        {
            var world = StartBattle();
            var data = world.Part<DataManager>();
            var builder = world.Part<SoldierBuilderManager>();
            var first = FirstEnemy(world);
            Assert.Equal(1, builder.CurrentTurn);
            float x = first.LocalPos.x;
            Assert.True(FrameDriver.RunUntil(() => Enemies(world).Count == 3, 6), "turn 1 did not send 3 soldiers 2 s apart");
            Assert.True(first.LocalPos.x > x + 60, "the first soldier did not walk the road");
            Time.timeScale = 4;
            Assert.True(FrameDriver.RunUntil(() => data.HP < 20, 5), "no soldier reached the core");
            Assert.Equal(17, data.HP);
            Assert.True(first.IsDeath && !data.Soldiers.ContainsKey(first.SoldierIndex));
        }

        [Fact]
        public void TowersAreBuiltUpgradedAndSoldForGold()
        {
            var world = StartBattle();
            var data = world.Part<DataManager>();
            var tower = world.Terrain.TowerBases[0];
            Operate(tower, 0);
            Assert.Equal((TowerType.Archer, 1, 330f), (tower.TowerType, tower.TowerLevel, data.Gold));
            Assert.Equal(2, tower.TopSoldiers.Count);
            // The first tower earns its achievement (rule 5|*|*|1), kept in the record.
            Assert.True(GameHost.Logged("解锁成就:NewArchitect"));
            Assert.Contains(ScoreName.NewArchitect, GameRecordDatas.RecordDatas.Records[world.RecordDataIndex].UnlockScore);
            Operate(tower, 0);
            Assert.Equal((TowerType.Archer, 2, 220f), (tower.TowerType, tower.TowerLevel, data.Gold));
            Operate(tower, 4);
            // Before the first wave a sale gives back everything spent.
            Assert.Equal((TowerType.Base, 400f), (tower.TowerType, data.Gold));
            Assert.Empty(tower.TopSoldiers);
        }

        [Fact]
        public void TheSellTipShowsTheRefund()
        {
            var world = StartBattle();
            var tower = world.Terrain.TowerBases[0];
            Operate(tower, 0);
            EventSystem.Click(tower.gameObject);
            // What the sell item sends when the pointer comes onto it (a click on it would sell).
            var sell = Array.Find(world.Part<BuildOperate>()[TowerType.Archer, 1], c => c.OperateID == BattleWorldMsgID.BuildOperate_BuilderSell);
            world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_EnterItem, sell);
            var comps = GameObject.Find("BuildOperatePanel").GetComponent<BuildOperateComps>();
            var tip = new[] { comps.Tip_Top, comps.Tip_Bottom }.Single(t => t.Panel.activeSelf);
            // Before the first wave the sale gives back the whole 70 spent.
            Assert.Equal(("出售", "出售获得70金币"), (tip.Name.text, tip.Info.text));
        }

        [Fact]
        public void ATowerShootsAnEnemyDeadAndEarnsItsBounty()
        {
            var world = StartBattle();
            var data = world.Part<DataManager>();
            BuildArchers(world);
            var enemy = FirstEnemy(world);
            float gold = data.Gold;
            Assert.True(FrameDriver.RunUntil(() => enemy.HP < enemy.MaxHP, 5), "the tower never hit");
            Assert.True(FrameDriver.RunUntil(() => enemy.IsDeath, 8), "the enemy never died");
            Assert.Equal(gold + enemy.Bounty, data.Gold);
        }

        [Fact]
        public void DamageIsTheUpperHalfOfPowerLessArmor()
        {
            var world = StartBattle();
            var archer = BuildArchers(world).TopSoldiers[0];
            var enemy = FirstEnemy(world);
            var skill = archer.skillManager.Get(SkillNames.ArcherAttack);
            // 弓箭手2 has power 7..10; a defender rolls 8.5..10, rounded up.
            var shot = skill.CreateBulletAttackData(BallisticType.None, enemy);
            shot.GeneralAttack();
            Assert.InRange(shot.Hurt, 9, 10);
            Assert.Equal(enemy.MaxHP - shot.Hurt, enemy.HP);
            // Armor 0.5 (buff 105) halves a physical hit: 4.25..5 rounds up to 5.
            enemy.buffManager.AddFromSoldier(archer, SkillNames.ArcherAttack, 105);
            var armored = skill.CreateBulletAttackData(BallisticType.None, enemy);
            armored.GeneralAttack();
            Assert.Equal(5, armored.Hurt);
        }

        [Fact]
        public void BuffsReplaceFromOneSourceAddUpFromTwoAndExpire()
        {
            var world = StartBattle();
            var archers = BuildArchers(world).TopSoldiers;
            var enemy = FirstEnemy(world);
            var buffs = enemy.buffManager;
            buffs.AddFromSoldier(archers[0], SkillNames.ArcherAttack, 201);
            buffs.AddFromSoldier(archers[0], SkillNames.ArcherAttack, 201);
            Assert.Equal(0.3f, buffs.BuffIncrease(BuffType.Velocity_Subtract), 3);
            buffs.AddFromSoldier(archers[1], SkillNames.ArcherAttack, 201);
            Assert.Equal(0.6f, buffs.BuffIncrease(BuffType.Velocity_Subtract), 3);
            // Slow_30 keeps 2 s of world time.
            FrameDriver.RunFor(1.5f);
            Assert.True(buffs.HaveBuffId(201));
            Assert.True(FrameDriver.RunUntil(() => !buffs.HaveBuffId(201), 1.5f), "the slow did not expire");
        }

        [Fact]
        public void CallingAWaveEarlyPaysItsBountyAndLateSalesRefundPart()
        {
            var world = StartBattle();
            var data = world.Part<DataManager>();
            var builder = world.Part<SoldierBuilderManager>();
            var tower = BuildArchers(world);
            FirstEnemy(world);
            Assert.True(FrameDriver.RunUntil(() => builder.CanDispatch, 6), "turn 2 could not be called early");
            float gold = data.Gold;
            int bounty = Mathf.CeilToInt(builder.Downcount * BattleWorld.GlobalConfig[BattleGlobalConfigKeys.DispatchBounty].Single);
            Assert.True(bounty > 0);
            world.Messenger.Broadcast(BattleWorldMsgID.SoldierBuilder_Start, Vector3.zero);
            Assert.Equal(gold + bounty, data.Gold);
            FrameDriver.RunFor(0.1f);
            Assert.Equal(2, builder.CurrentTurn);
            // Once soldiers have been sent, a sale refunds SellTowerWeight (0.6) of the 180 spent.
            gold = data.Gold;
            Operate(tower, 4);
            Assert.True(data.Gold >= gold + 108, "sold for " + (data.Gold - gold));
        }

        [Fact]
        public void AFirstWaveCalledBeforeItsFirstSpawnCannotBeCalledAgain()
        {
            var world = StartBattle();
            var builder = world.Part<SoldierBuilderManager>();
            builder.SoldierBuildConfigs.ForEach(r => r.StartTime += 10);
            Assert.True(builder.CanDispatch);
            world.Messenger.Broadcast(BattleWorldMsgID.SoldierBuilder_Start, Vector3.zero);
            FrameDriver.RunFor(0.5f);
            Assert.Equal(0, builder.CurrentTurn);
            Assert.False(builder.CanDispatch);
        }

        [Fact]
        public void AnAttackPlayedAgainAfterItEndedStartsFromItsFirstFrame()
        {
            var world = StartBattle();
            var spine = BuildArchers(world).TopSoldiers[0].SpineController;
            // The archers' shot clips last 0.3 s.
            Assert.NotNull(spine.Play(SoldierAnimState.AttackThrow, SkillNames.ArcherAttack, 1, null, false));
            FrameDriver.RunFor(0.5f);
            var again = spine.Play(SoldierAnimState.AttackThrow, SkillNames.ArcherAttack, 1, null, false);
            Assert.Equal(0f, again.TrackTime, 3);
            // A play refused while the appear clip runs keeps the appear state.
            spine.Graphic.AnimationState.Data.SkeletonData.FindAnimation("General/Appear_S").Duration = 1;
            Assert.NotNull(spine.PlayAriseAnima(SoldierAnimState.Appear));
            Assert.Null(spine.Play(SoldierAnimState.AttackThrow, SkillNames.ArcherAttack, 1, null, false));
            Assert.Equal((SoldierAnimState.Appear, SkillNames.None), (spine.CurrentAnimState, spine.CurrentSkillId));
        }
    }
}
