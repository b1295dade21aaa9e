using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Worlds.Battle;
using Worlds.Battle.Soldier;
using Worlds.Battle.Bullet;
using Spine;
using Spine.Unity;
using EVLARO.Core.SpineAnimationCtrl;
using Worlds.GameMap;
using Xunit;

namespace Game.Tests
{
    public class BattleJobsTests
    {
        /// <summary>
        /// Starts the shipped level as BattleTests does; when the battle scene loads, before the
        /// parts are made, the level's config can be changed (a mode flag, its HP), the scene file
        /// gets the test's settings and the skill prefab list gets the extra skills' prefabs.
        /// </summary>
        internal static BattleWorld Start(Action<BattleSceneConfig> config = null, Action<TerrainComps> terrain = null, bool ready = true, Action<GameRecordData> record = null)
        {
            var hook = Hook(config, terrain);
            var w = BattleTests.StartBattle(ready, record);
            SceneManager.sceneLoaded -= hook;
            return w;
        }

        /// <summary>
        /// Starts the level of this order from the map as a player does: a new record, in which the
        /// levels of `won` are won first (the map opened again on it, as after those battles), then
        /// joined as Join does.
        /// </summary>
        internal static BattleWorld StartFromMap(int order = 0, Action<BattleSceneConfig> config = null, Action<TerrainComps> terrain = null, params int[] won)
        {
            SceneManager.sceneLoaded += LevelUnlockTests.Flags;
            try
            {
                var map = GameMapTests.StartMap(BattleTests.SetUpPrefabs);
                foreach (int scene in won)
                {
                    Win(map.MapData, scene);
                }
                if (won.Length > 0)
                {
                    map.Destroy();
                    new GameMapWorld().Create(map.RecordDataIndex);
                    map = GameHost.WaitFor<GameMapWorld>();
                }
                return Join(map, order, config, terrain);
            }
            finally
            {
                SceneManager.sceneLoaded -= LevelUnlockTests.Flags;
            }
        }

        /// <summary>Keeps in the record a win of this level with all its HP left.</summary>
        internal static void Win(GameRecordData record, int scene)
        {
            var level = Array.Find(GlobalConfig.BattleSceneConfigs, c => c.SceneID == scene);
            record.SceneOver(scene, level.HP, level.HP, 0, 3, 0, SceneMode.Default, level.SceneOrder, GlobalConfig.BattleSceneConfigs, GlobalConfig.GameMapGlobalConfigs);
        }

        /// <summary>
        /// Clicks the flag of the level of this order on the map and joins its battle, with what
        /// Start gives the battle, and runs until its world update has begun.
        /// </summary>
        internal static BattleWorld Join(GameMapWorld map, int order = 0, Action<BattleSceneConfig> config = null, Action<TerrainComps> terrain = null)
        {
            // A level just unlocked shows when the map's unlock animation is over.
            var flag = GameMapTests.Panel<MapPanelComps>("MapPanel").MapsNode.GetChild(order).gameObject;
            Assert.True(FrameDriver.RunUntil(() => flag.activeInHierarchy && map.MapData.NewUnlockSceneLevel == 0, 5), "the level's flag is not on the map");
            EventSystem.Click(flag);
            var hook = Hook(config, terrain);
            SceneManager.sceneLoaded += BattleTests.SetUpScene;
            map.Messenger.Broadcast(GameMapWorldMsgID.GameModeSelect_Join, null);
            var world = GameHost.WaitFor<BattleWorld>();
            SceneManager.sceneLoaded -= hook;
            Assert.True(FrameDriver.RunUntil(() => world.WorldTime > 0, 10), "the battle's world update never started");
            return world;
        }

        /// <summary>
        /// Hooked to the battle scene's load, before the parts are made: the art, the test's change
        /// of the level's config and its settings of the scene file.
        /// </summary>
        private static UnityEngine.Events.UnityAction<Scene, LoadSceneMode> Hook(Action<BattleSceneConfig> config, Action<TerrainComps> terrain)
        {
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> hook = null;
            hook = (scene, mode) =>
            {
                if (!(WorldBase.Current is BattleWorld world) || world.Terrain != null || world.SceneConfig == null)
                    return;
                SceneManager.sceneLoaded -= hook;
                SetUpArt();
                config?.Invoke(world.SceneConfig);
                BattleTests.SceneSettings = terrain;
            };
            SceneManager.sceneLoaded += hook;
            return hook;
        }

        /// <summary>The placeholder prefab under this key (the one the game loads).</summary>
        internal static GameObject Prefab(string key)
        {
            return Addressables.LoadAssetAsync<GameObject>(key).WaitForCompletion();
        }

        /// <summary>
        /// A skeleton whose named animations last 0.3 s and fire one event at 0.1 s. With a graphic
        /// raised by `feet` over its soldier, its attack-position bones "1" to "3" stand on the
        /// soldier's ground line, 30 to each side, where a melee foe comes to fight it.
        /// </summary>
        internal static SkeletonDataAsset Skeleton(string name, float feet, params (string anim, string evt)[] anims)
        {
            var asset = BattleTests.Skeleton(name, anims);
            var data = asset.GetSkeletonData(false);
            foreach (var (bone, x) in new[] { ("1", 30f), ("2", -30f), ("3", 30f) })
            {
                data.Bones.Add(new BoneData(data.Bones.Count, bone, data.Bones.Items[0]) { X = x, Y = -feet });
            }
            return asset;
        }

        /// <summary>
        /// What the missing art gives the jobs here: the skill prefabs of the player's lightning and mercenaries,
        /// the hero's experience count and the hero slot, the hero's melee swing frames and the
        /// lightning's strike.
        /// </summary>
        private static void SetUpArt()
        {
            BattleTests.AddSkillPrefabs(SkillNames.LeiPiJiNeng, SkillNames.ZhaoHuanYongBing, SkillNames.HeroExpStatistics, SkillNames.HeroSkill);

            var melee = from n in new[] { 1, 2 } from dir in new[] { "S", "SL", "SR", "FL", "FR", "BL", "BR" } select ($"General/AttackMelee{n}_{dir}", "Attack");
            // Their graphics stand 50 and 45 over the soldiers (GraphicOffset).
            foreach (var (spine, feet) in new[] { ("User_TD_H_1_01", 50f), ("User_TD_E_1_01", 45f) })
            {
                Prefab("Battle/Spine/" + spine + ".prefab").transform.Find("spine").GetComponent<SpineAnimator>().Graphic.skeletonDataAsset = Skeleton(spine, feet, melee.ToArray());
            }
            // The wave markers are images.
            var troops = Prefab("Worlds/Battle/SoldierBuilderManager/SoldierBuilderManagerPanel").GetComponent<SoldierBuilderManagerPanelComps>();
            troops.List.GetChild(0).gameObject.AddComponent<Image>();
            // The HP bars and the aiming range are drawn over the map and take no clicks.
            var bars = Prefab("Worlds/Battle/HPShow/Panel").GetComponent<HPShowComps>();
            foreach (var bar in new[] { bars.Def_Defense, bars.Def_Offense, bars.Hero, bars.Boss, bars.Elite })
            {
                bar.GetChild(0).GetComponent<HPShowComp>().HPImg.raycastTarget = false;
            }
            Prefab("Worlds/Battle/PositionOperate/Panel").GetComponent<PositionOperateComps>().Range.raycastTarget = false;
            var lightning = Prefab("Worlds/Battle/PlayerSkillPart/Lightning");
            lightning.GetComponent<SkeletonGraphic>().skeletonDataAsset = Skeleton("Lightning", 0, ("ThunderSky_01", "Hurt"));
        }

        /// <summary>The level's scene file again, for a battle that loads its scene a second time.</summary>
        private static readonly UnityEngine.Events.UnityAction<Scene, LoadSceneMode> SceneFile = BattleTests.SetUpScene;

        internal static List<SoldierBase> Enemies(BattleWorld world)
        {
            return world.Part<DataManager>().Soldiers.Values.Where(s => s != null && s.Faction == Faction.Offensive && !s.IsDeath).ToList();
        }

        /// <summary>Calls the first wave as its button does and waits for its first soldier.</summary>
        internal static SoldierBase FirstEnemy(BattleWorld world)
        {
            world.Messenger.Broadcast(BattleWorldMsgID.SoldierBuilder_Start, Vector3.zero);
            Assert.True(FrameDriver.RunUntil(() => Enemies(world).Count > 0, 6), "no soldier spawned");
            return Enemies(world)[0];
        }

        /// <summary>A left click on the map at this world point.</summary>
        internal static void ClickMap(Vector3 world)
        {
            FrameDriver.SetMouse(Camera.main.WorldToScreenPoint(world));
            FrameDriver.MouseButton(0, true);
            FrameDriver.Step();
            FrameDriver.MouseButton(0, false);
            FrameDriver.Step();
        }

        internal static void Press(KeyCode key)
        {
            FrameDriver.PressKey(key);
            FrameDriver.Step();
            FrameDriver.ReleaseKey(key);
            FrameDriver.Step();
        }

        [Fact]
        public void TheHeroIsSelectedMovedByAClickAndTakesOnAnEnemy()
        {
            var world = Start();
            var part = world.Part<Hero>();
            var hero = part.Heros[0];
            Assert.Equal("黎朝使者万朔", hero.Config.SoldierType);
            Press(KeyCode.H);
            Assert.Equal("黎朝使者万朔", part.CurrectHeroName);
            var road = world.Terrain.transform.Find("Road").position;
            ClickMap(road);
            Assert.Null(part.CurrectHeroName);
            Time.timeScale = 4;
            Assert.True(FrameDriver.RunUntil(() => (hero.transform.position - road).magnitude < 1, 10), "the hero did not walk to the click: " + hero.transform.position);
            var enemy = FirstEnemy(world);
            Assert.True(FrameDriver.RunUntil(() => hero.skillManager.CurrentSkill?.ID == SkillNames.MeleeAttack_Defender, 10), "the hero never went for the enemy");
            // The swing's frame event strikes the enemy, who stops on the road to fight the hero.
            Assert.True(FrameDriver.RunUntil(() => enemy.HP < enemy.MaxHP, 3), "the hero's swing did not hurt the enemy");
            Assert.Same(hero, enemy.enemyComponent.NearAttackEnemy);
            // The hurt enemy's HP bar shows what is left.
            var bar = enemy.transform.Find("HPShow").GetComponent<HPShowComp>();
            Assert.Equal(Vector3.one, bar.transform.localScale);
            Assert.Equal(enemy.HP / enemy.MaxHP, bar.HPImg.fillAmount);
            Assert.NotNull(hero.skillManager.Get(SkillNames.HeroExpStatistics));
        }

        [Fact]
        public void ASkillMoveThatEndsMidPathArrivesAndKeepsItsPathIndex()
        {
            var world = Start();
            var hero = world.Part<Hero>().Heros[0];
            var mc = hero.moveComponent;
            var p = hero.LocalPos;
            hero.TerrainPath = new List<Vector3> { p, p + new Vector3(100, 0, 0), p + new Vector3(200, 0, 0) };
            mc.CurPathIdx = 0;
            mc.SkillMove(world.Terrain.transform.position + p + new Vector3(0, 20, 0));
            Assert.True(FrameDriver.RunUntil(() => mc.IsMoveToEnd, 3), "the skill move never arrived");
            Assert.Equal(0, mc.CurPathIdx);
        }

        [Fact]
        public void WithTalent5BoughtTheHeroSlotMakesTheHeroCastItsSkillWhereTheMapIsClicked()
        {
            var world = Start(record: r => r.GetHeroRecord(r.CurrentHero).TalentTree[4] = 1);
            Assert.Equal(SkillNames.LeiPiJiNeng, world.HeroPlayerSKill);
            var part = world.Part<PlayerSkillPart>();
            var hero = world.Part<Hero>().Heros[0];
            var lightning = hero.skillManager.Get(SkillNames.LeiPiJiNeng);
            var enemy = FirstEnemy(world);
            Assert.True(part.CanCast(SkillNames.HeroSkill));
            FrameDriver.RunUntil(() => enemy.transform.position.x > -250, 5);
            Press(KeyCode.E);
            ClickMap(enemy.transform.position + new Vector3(60, 0, 0));
            Assert.True(lightning.CdRemain > 0, "the hero did not cast");
            var slot = part.Player.skillManager.Get(SkillNames.HeroSkill);
            // The slot cools down for as long as the hero's skill does.
            Assert.InRange(slot.CdRemain, lightning.Data.Cd - 0.5f, lightning.Data.Cd);
            Assert.False(part.CanCast(SkillNames.HeroSkill));
            Assert.True(FrameDriver.RunUntil(() => enemy.HP < enemy.MaxHP, 3), "the hero's lightning did not strike");
        }

        [Fact]
        public void ExperienceRaisesTheHerosLevelAndItsStrength()
        {
            var world = Start();
            var hero = world.Part<Hero>().Heros[0];
            var record = GameRecordDatas.RecordDatas.Records[world.RecordDataIndex].GetHeroRecord(hero.Config.SoldierType);
            int level = record.Level;
            float maxHP = hero.MaxHP;
            // 15 points of score take level 1 to level 2 (Score2Level[0]).
            float need = record.Score2Level[level - 1] - record.LvScore;
            world.Messenger.Broadcast(BattleWorldMsgID.Hero_ExpStatistics, need - 1);
            Assert.Equal(level, record.Level);
            world.Messenger.Broadcast(BattleWorldMsgID.Hero_ExpStatistics, null);
            Assert.Equal(level + 1, record.Level);
            Assert.Equal(maxHP + GlobalConfig.HeroConfigs[hero.Config.SoldierType].Blood, hero.MaxHP);
        }

        [Fact]
        public void ThePlayersLightningIsCastOnTheRoadThenCoolsDownAndCanBeLocked()
        {
            var world = Start();
            var part = world.Part<PlayerSkillPart>();
            Assert.Equal(new[] { SkillNames.LeiPiJiNeng, SkillNames.HeroSkill, SkillNames.ZhaoHuanYongBing }, part.Items.Keys.ToArray());
            var enemy = FirstEnemy(world);
            Assert.True(part.CanCast(SkillNames.LeiPiJiNeng));
            FrameDriver.RunUntil(() => enemy.transform.position.x > -250, 5);
            Press(KeyCode.Q);
            ClickMap(enemy.transform.position + new Vector3(60, 0, 0));
            var skill = part.Player.skillManager.Get(SkillNames.LeiPiJiNeng);
            Assert.True(skill.CdRemain > 0, "not cast");
            Assert.False(part.CanCast(SkillNames.LeiPiJiNeng));
            Assert.True(FrameDriver.RunUntil(() => enemy.HP < enemy.MaxHP, 3), "the lightning did not strike");
            world.Messenger.Broadcast(BattleWorldMsgID.StoryMode_LockSkill, SkillNames.LeiPiJiNeng);
            Assert.True(PlayerSkillPart.IsLocking(world, SkillNames.LeiPiJiNeng));
            world.Messenger.Broadcast(BattleWorldMsgID.StoryMode_UnlockSkill, SkillNames.LeiPiJiNeng);
            Assert.False(PlayerSkillPart.IsLocking(world, SkillNames.LeiPiJiNeng));
        }

        [Fact]
        public void TheMercenarySkillSetsUpACampOnTheRoadWhoseHiresFightUntilItsTimeEnds()
        {
            // The second level, opened by a won first one.
            var world = StartFromMap(1, won: 1001);
            // The camp's prefab (art): an object holding a TowerBase and its render order.
            var prefab = Prefab("Worlds/Battle/PlayerSkillPart/mercenaryTower");
            prefab.AddComponent<TowerBase>();
            BattleTests.Settle(prefab);
            prefab.AddComponent<BattleRenderHeight>();
            var part = world.Part<PlayerSkillPart>();
            var skill = part.Player.skillManager.Get(SkillNames.ZhaoHuanYongBing);
            var enemy = FirstEnemy(world);
            Assert.True(part.CanCast(SkillNames.ZhaoHuanYongBing));
            // Off the road the click is refused; on it the camp stands at the click.
            Press(KeyCode.R);
            ClickMap(new Vector3(0, 300, 0));
            Assert.True(skill.CdRemain <= 0, "cast off the road");
            ClickMap(Vector3.zero);
            Assert.True(skill.CdRemain > 0, "not cast");
            Assert.False(part.CanCast(SkillNames.ZhaoHuanYongBing));
            FrameDriver.RunFor(0.5f);
            var camp = world.Terrain.GetComponentsInChildren<TowerBase>().Single(t => t.TowerType == TowerType.Mercenary);
            Assert.True(camp.transform.position.magnitude < 1);
            // MercenaryCount (2) of the camp's two soldier types fight the enemy on the road.
            var hires = camp.BottomSoldiers.ToList();
            Assert.Equal(new[] { "步兵1", "步兵2" }, hires.Select(s => s.Config.SoldierType).OrderBy(n => n));
            Assert.True(FrameDriver.RunUntil(() => hires.Contains(enemy.enemyComponent.NearAttackEnemy), 8), "no hire fought the enemy");
            // Calling a wave early takes Downcount x 0.5 off the wait.
            var builder = world.Part<SoldierBuilderManager>();
            Assert.True(FrameDriver.RunUntil(() => builder.CanDispatch, 8), "no wave could be called early");
            float wait = skill.CdRemain;
            float off = builder.Downcount * 0.5f;
            Assert.True(off > 0);
            world.Messenger.Broadcast(BattleWorldMsgID.SoldierBuilder_Start, Vector3.zero);
            Assert.Equal(wait - off, skill.CdRemain, 0.01f);
            // Its 20 s of world time over, the camp and its hires are gone.
            Time.timeScale = 8;
            Assert.True(FrameDriver.RunUntil(() => camp == null, 4), "the camp outlived its time");
            Assert.True(hires.All(h => h == null || h.IsDeath));
        }

        [Fact]
        public void TheMercenarySkillIsLockedOutsideTheSecondLevelUntilThatLevelIsWon()
        {
            var world = StartFromMap();
            var part = world.Part<PlayerSkillPart>();
            var item = (PlayerSkillItemComp)part.Items[SkillNames.ZhaoHuanYongBing];
            FirstEnemy(world);
            Assert.True(item.Lock.activeSelf);
            Assert.False(part.CanCast(SkillNames.ZhaoHuanYongBing));
            // A win of the first level adds the second, not yet won: still locked.
            var record = GameRecordDatas.RecordDatas.Records[world.RecordDataIndex];
            Win(record, 1001);
            Assert.True(PlayerSkillPart.IsLocking(world, SkillNames.ZhaoHuanYongBing));
            Win(record, 10001001);
            Assert.True(part.CanCast(SkillNames.ZhaoHuanYongBing));
            // A lock of the level's story locks it again.
            world.Messenger.Broadcast(BattleWorldMsgID.StoryMode_LockSkill, SkillNames.ZhaoHuanYongBing);
            Assert.False(part.CanCast(SkillNames.ZhaoHuanYongBing));
        }

        [Fact]
        public void TheLightningsCooldownRunsOnWorldTimeAndStandsStillInAPause()
        {
            var world = Start();
            var part = world.Part<PlayerSkillPart>();
            FirstEnemy(world);
            var skill = part.Player.skillManager.Get(SkillNames.LeiPiJiNeng);
            skill.PlayerSkillCast(Vector3.zero);
            Assert.Equal(skill.Data.Cd, skill.CdRemain, 1);
            // Paused, the cooldown stands still.
            world.Messenger.Broadcast(BattleWorldMsgID.GamePause);
            FrameDriver.RunFor(0.5f);
            Assert.Equal(skill.Data.Cd, skill.CdRemain, 1);
            world.Messenger.Broadcast(BattleWorldMsgID.GameUnpause);
            FrameDriver.RunFor(0.5f);
            Assert.InRange(skill.CdRemain, skill.Data.Cd - 0.8f, skill.Data.Cd - 0.4f);
        }

        [Fact]
        public void EscapePausesTheSettingsPanelResumesRestartsAndQuitsToTheMap()
        {
            var world = Start();
            var settings = GameObject.Find("SettingPanel").GetComponent<SettingComps>();
            Press(KeyCode.Escape);
            Assert.True(settings.Panel.activeSelf && world.GamePause);
            Assert.Equal(0, Time.timeScale);
            EventSystem.Click(settings.Back.gameObject);
            Assert.True(!settings.Panel.activeSelf && !world.GamePause);
            Assert.Equal(1, Time.timeScale);

            Press(KeyCode.Escape);
            SceneManager.sceneLoaded += SceneFile;
            EventSystem.Click(settings.Restart.gameObject);
            var again = GameHost.WaitFor<BattleWorld>();
            Assert.NotSame(world, again);
            Assert.True(again.IsRestart);
            Assert.True(FrameDriver.RunUntil(() => !again.GamePause, 10), "the restarted battle did not start");
            Assert.True(GameHost.Logged("重启 无Tip:True"));

            Press(KeyCode.Escape);
            EventSystem.Click(GameObject.Find("SettingPanel").GetComponent<SettingComps>().Quit.gameObject);
            GameHost.WaitFor<GameMapWorld>();
        }

        [Fact]
        public void LosingTheLastHpShowsTheLosePanelAndRecordsTheScene()
        {
            var world = Start(c => c.HP = 1);
            Time.timeScale = 6;
            FirstEnemy(world);
            var over = GameObject.Find("GameOverPanel").GetComponent<GameOverComps>();
            Assert.True(FrameDriver.RunUntil(() => over.Panel.activeSelf, 15), "no game-over panel");
            Assert.True(over.Lose_Panel.activeSelf && !over.Def_Win_Panel.activeSelf && world.GameOver);
            var saved = GameRecordDatas.RecordDatas.Records[world.RecordDataIndex].MapSceneDatas.Find(m => m.SceneID == 1001);
            Assert.Equal((0, 1), (saved.HP, saved.TurnIndex));
            // A loss unlocks no level.
            Assert.Single(GameRecordDatas.RecordDatas.Records[world.RecordDataIndex].MapSceneDatas);
            Assert.Contains("\"SceneID\": 1001", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "gamerecords.json")));
        }

        [Fact]
        public void EndingTheLastWaveWinsWithStarsForTheHpLeftAndQuitsToTheMap()
        {
            // More HP than the 12 soldiers take (3 each): they all get through and the level is won.
            var world = Start(c => c.HP = 40);
            Time.timeScale = 8;
            FirstEnemy(world);
            var over = GameObject.Find("GameOverPanel").GetComponent<GameOverComps>();
            Assert.True(FrameDriver.RunUntil(() => over.Panel.activeSelf, 20), "no game-over panel");
            // All 12 soldiers reached the core: 4 of 40 HP left, 36 lost gives one star.
            Assert.True(over.Def_Win_Panel.activeSelf && !over.Lose_Panel.activeSelf);
            Assert.Equal(new[] { true, false, false }, Enumerable.Range(0, 3).Select(i => over.Stars.GetChild(i).gameObject.activeSelf).ToArray());
            var saved = GameRecordDatas.RecordDatas.Records[world.RecordDataIndex].MapSceneDatas.Find(m => m.SceneID == 1001);
            Assert.Equal((4, 40, 3), (saved.HP, saved.MaxHP, saved.TurnIndex));
            Assert.Equal(1, GameRecordData.GetStar(GlobalConfig.BattleSceneConfigs, saved));
            // A win checks the end-of-level achievements (rule 1|1: one star or more).
            Assert.True(GameHost.Logged("解锁成就:Perfectionism"));
            EventSystem.Click(over.Def_Win_Quit.gameObject);
            GameHost.WaitFor<GameMapWorld>();
        }

        [Fact]
        public void StarsCountTheHpLost()
        {
            GameHost.Start<Worlds.Login.LoginWorld>();
            int Star(int hp) => GameRecordData.GetStar(GlobalConfig.BattleSceneConfigs, new MapSceneData { SceneID = 1001, HP = hp, MaxHP = 20, Mode = SceneMode.Default });
            Assert.Equal(new[] { 0, 1, 2, 2, 3, 3 }, new[] { 0, 9, 10, 17, 18, 20 }.Select(Star).ToArray());
        }

        [Fact]
        public void TheScenesWeatherIsShownWithItsBuff()
        {
            // The scene starts in rain; the rain prefab's Weather as its prefab file sets it.
            var world = Start(terrain: t =>
            {
                t.Weather = WeatherName.RainGuanlian;
                var rain = Prefab("Weather/Prefab/RainGuanlian.prefab").GetComponent<Weather>();
                (rain.WeatherName, rain.WeatherType) = (WeatherName.RainGuanlian, WeatherType.Rain);
            });
            Assert.True(FrameDriver.RunUntil(() => world.Terrain.WeatherSystem != null && world.Terrain.WeatherSystem.Contains(WeatherType.Rain), 3), "no rain");
            Assert.True(GameHost.Logged("[Weather]显示天气, RainGuanlian"));
            Assert.Equal(EVLARO.Core.MultiLanguage.ToCL("75"), world.Part<MainPanel>().UIComps.weatherBuff.text.text);
        }

        [Fact]
        public void AWeatherRemovedWhileItLoadsIsNotShown()
        {
            var world = Start(terrain: t =>
            {
                var sand = Prefab("Weather/Prefab/SandStorm.prefab").GetComponent<Weather>();
                (sand.WeatherName, sand.WeatherType) = (WeatherName.SandStorm, WeatherType.Storm);
            });
            var weather = world.Terrain.WeatherSystem;
            // Shown, as a click on PointZZB does, and taken back, as WeatherSet does, before it has loaded.
            weather.Show(WeatherName.SandStorm);
            weather.Remove(WeatherName.SandStorm);
            FrameDriver.RunFor(1);
            Assert.False(weather.Contains(WeatherType.Storm), "the removed sandstorm came back");
        }

        [Fact]
        public void ClickingASoldierOnTheMapShowsItsInfo()
        {
            var world = Start();
            var enemy = FirstEnemy(world);
            var panel = GameObject.Find("SoldierInfoPartPanel").GetComponent<SoldierInfoPartPanelComps>();
            // The soldier's click outline, a UI image over it, raycast through the event system.
            Assert.True(FrameDriver.RunUntil(() => enemy.SpineController.SpineAnimBound != null, 1), "no click outline");
            ClickMap(enemy.SpineController.SpineAnimBound.transform.position);
            Assert.Equal(EVLARO.Core.MultiLanguage.ToCL(enemy.Config.Name), panel.Name.text);
            Assert.True(panel.PanelEffect.gameObject.activeSelf && panel.CoreAttack.activeSelf && !panel.CD.activeSelf);
            // The battle's preload holds the selection ring, so the first selection shows it.
            Assert.False(GameHost.Logged("[Show]光圈加载失败"));
            // A click elsewhere on the map closes it.
            ClickMap(enemy.transform.position + new Vector3(0, 300, 0));
            Assert.False(panel.PanelEffect.gameObject.activeSelf);
        }

        [Fact]
        public void TheHeroKeyAfterATowerShowsOnlyTheHerosInfo()
        {
            var world = Start();
            var tower = world.Terrain.TowerBases[0];
            BattleTests.Operate(tower, 0);
            var panel = GameObject.Find("SoldierInfoPartPanel").GetComponent<SoldierInfoPartPanelComps>();
            EventSystem.Click(tower.gameObject);
            FrameDriver.Step();
            Assert.True(panel.Range_RT.gameObject.activeSelf);
            // The hero key shows the hero instead: the tower's range goes and stays gone.
            Press(KeyCode.H);
            FrameDriver.RunFor(0.2f);
            Assert.Equal(MultiLanguage.ToCL(world.Part<Hero>().Heros[0].Config.Name), panel.Name.text);
            Assert.False(panel.Range_RT.gameObject.activeSelf);
        }

        [Fact]
        public void ANegativeSceneOrderTurnsOnManualSoldierBuilding()
        {
            var world = Start(c => c.SceneOrder = -1);
            Assert.True(FrameDriver.RunUntil(() => world.ContainsPart<ManualSoldierBuildPart>() && world.Part<ManualSoldierBuildPart>().Enabled, 3));
        }

        [Fact]
        public void TheNightRaidFlagStartsTheNightRaidPart()
        {
            // A record that has seen the night guide starts the raid at once.
            var world = Start(c =>
            {
                c.SceneMode = SceneMode.NightRaid;
                GameRecordDatas.RecordDatas.Records.Last().GuideNight = false;
            });
            Assert.True(world.Part<NightRaidPart>().Enabled);
            Assert.True(GameObject.Find("MainPanel").GetComponent<Worlds.Battle.MainPanelComps>().GuideNight.gameObject.activeSelf);
        }

        [Fact]
        public void AnArcherTowersKillPopsUpItsAttackCharacter()
        {
            var world = Start();
            // The table's 3-in-10 chance (event 33) made certain.
            world.Part<AttackCharPart>().AttackCharConfigs[BattleWorldMsgID.ArcherTowerKill].Probability = 1;
            var panel = GameObject.Find("AttackCharPartPanel").transform;
            BattleTests.Operate(world.Terrain.TowerBases[0], 0);
            var enemy = FirstEnemy(world);
            Time.timeScale = 4;
            Transform Pop() => panel.Cast<Transform>().FirstOrDefault(t => t.name.StartsWith("AttackChar_Hit"));
            Assert.True(FrameDriver.RunUntil(() => Pop() != null, 8), "no pop-up for the tower's kill");
            Assert.True(enemy.IsDeath);
            // It stays one second of world time.
            Assert.True(FrameDriver.RunUntil(() => Pop() == null, 3), "the pop-up stayed");
        }

        [Theory]
        [InlineData("")]
        [InlineData("Anim02")]
        public void AStoryTalkShowsItsLineWithTheOperationsOffUntilItEnds(string lineAnim)
        {
            // The shipped talk table has no rows: one two-second line for the scene's talk, with
            // or without an animation of its own, which fires "Talk" too.
            var world = Start(c =>
            {
                var line = new GlobalStoryModeTalkConfig($"9001,{GameRecordDatas.RecordDatas.LanguageIndex},Hold#the road,2,1,{lineAnim},");
                GlobalConfig.StoryModeTalkConfigs = GlobalConfig.StoryModeTalkConfigs.Append(line).ToArray();
            }, t =>
            {
                // The scene's story chain: on game ready, a talker whose intro fires "Talk".
                var step = StoryStep(t, "Talk");
                var talk = step.AddComponent<StoryModeTalkComp>();
                talk.TalkId = 9001;
                var spine = new GameObject("spine");
                spine.transform.SetParent(step.transform, false);
                talk.SpineAnim = spine.AddComponent<SkeletonGraphic>();
                talk.SpineAnim.skeletonDataAsset = Skeleton("Talker", 0, ("Anim01", "Talk"), ("Anim02", "Talk"));
            });
            var bubble = world.Part<StoryModePart>().Comps.TaskComp;
            Assert.True(FrameDriver.RunUntil(() => bubble.Task_Text.text == "Hold\nthe road", 2), "the talk did not show");
            Assert.True(bubble.gameObject.activeSelf);
            Assert.False(world.Part<BuildOperate>().Enabled || world.Part<PositionOperate>().Enabled);
            Assert.True(FrameDriver.RunUntil(() => world.Part<BuildOperate>().Enabled, 4), "the operations were not given back");
            Assert.False(bubble.gameObject.activeSelf);
            Assert.True(world.Part<PositionOperate>().Enabled);
            Assert.True(UnityEngine.Object.FindObjectOfType<BossBloodStripComps>().gameObject.activeSelf, "the boss strip stayed hidden");
        }

        [Fact]
        public void AStoryGuideStepPausesTheBattleUntilEscapeClosesIt()
        {
            var world = Start(c =>
            {
                var guide = Prefab("GuidePanel/Guide_Build.prefab");
                guide.AddComponent<Guide_Panel>().Tips = new[] { guide.transform.Find("Page1").gameObject };
            }, t =>
            {
                // The scene's story chain: on game ready, a step that shows the build guide.
                StoryStep(t, "Guide").AddComponent<StoryModeGuideComp>().GuidePanel = "Guide_Build";
            }, ready: false);
            Assert.True(FrameDriver.RunUntil(() => UnityEngine.Object.FindObjectOfType<Guide_Panel>() != null, 10), "no guide");
            FrameDriver.Step();
            Assert.True(world.GamePause);
            Assert.False(world.Part<BuildOperate>().Enabled);
            Press(KeyCode.Escape);
            Assert.True(FrameDriver.RunUntil(() => world.Part<BuildOperate>().Enabled, 2), "the guide step did not end");
            Assert.True(UnityEngine.Object.FindObjectOfType<Guide_Panel>() == null && !world.GamePause);
            // The guide took the key: the settings panel stays shut.
            Assert.False(GameObject.Find("SettingPanel").GetComponent<SettingComps>().Panel.activeSelf);
        }

        [Fact]
        public void OpeningAHiddenRoadShowsItsColliderThenItsPathOnceTheAnimationEnds()
        {
            var world = Start();
            // The scene's hidden road over the level's path, its path shut until it opens.
            var road = new GameObject("HideRoad");
            road.transform.SetParent(world.Terrain.transform, false);
            var collider = new GameObject("Collider");
            collider.transform.SetParent(road.transform, false);
            collider.SetActive(false);
            var graphic = road.AddComponent<SkeletonGraphic>();
            graphic.skeletonDataAsset = Skeleton("HideRoad", 0, ("Open", "Opened"));
            var path = world.Terrain.OffensivePaths.GetChild(0).gameObject;
            path.SetActive(false);
            int id = world.Part<SoldierBuilderManager>().GetRoadID(0);
            world.Terrain.HideRoads.Add(new HideRoadComps { RoadCollider = collider, SpineGraphic = graphic, RoadID = id });
            // What the OpenAWay task sends.
            world.Messenger.Broadcast(BattleWorldMsgID.Trigger_OpenHideRoad_NoSoldier, id);
            Assert.True(collider.activeSelf);
            Assert.False(path.activeSelf);
            Assert.True(FrameDriver.RunUntil(() => path.activeSelf, 2), "the path did not open");
        }

        [Fact]
        public void TheCartoonTheTowerTipAndTheNightGuideEachHoldTheStartUntilClosed()
        {
            var world = Start(c =>
            {
                (c.Cartoon, c.NewTowerTip, c.SceneMode) = ("Cartoon_1", "Tip_1", SceneMode.NightRaid);
                // What the three prefabs hold: the cartoon's close button (its End animation shows
                // it), the tip's close and a two-page guide.
                Prefab("Worlds/Battle/NewTipPart/Prefab/Cartoon_1.prefab").AddComponent<CartoonComp>().CloseBtn.SetActive(false);
                Prefab("Worlds/Battle/NewTipPart/Prefab/Tip_1.prefab").AddComponent<TowerTipComp>();
                var guide = Prefab("GuidePanel/Guide_Night.prefab");
                guide.AddComponent<Guide_Panel>().Tips = new[] { guide.transform.Find("Page1").gameObject, guide.transform.Find("Page2").gameObject };
                // The level's scene holds its terrain (BattleTests.SetUpScene fills it) and nothing
                // else, so a lookup for a panel finds only the panel.
                GameObject.Find("Canvas/terrain");
                SceneManager.GetActiveScene()._data.isPlaceholder = false;
            }, ready: false);

            Assert.True(FrameDriver.RunUntil(() => UnityEngine.Object.FindObjectOfType<CartoonComp>() is CartoonComp c && c.AnimCtrl.enabled, 10), "the cartoon did not play");
            Assert.True(world.GamePause);
            var cartoon = UnityEngine.Object.FindObjectOfType<CartoonComp>();
            cartoon.OnClickBG();
            cartoon.CloseBtn.SetActive(true);
            cartoon.OnClickBG();

            Assert.True(FrameDriver.RunUntil(() => GameObject.Find("Tip_1") != null, 2), "no tower tip");
            Press(KeyCode.Escape);
            Assert.True(FrameDriver.RunUntil(() => GameObject.Find("Guide_Night") != null, 2), "no night guide");
            var panel = GameObject.Find("Guide_Night").GetComponent<Guide_Panel>();
            Assert.True(panel.Next.gameObject.activeSelf && !panel.Close.gameObject.activeSelf);
            panel.OnClickNext();
            Assert.True(panel.Close.gameObject.activeSelf && panel.Tips[1].activeSelf && !panel.Tips[0].activeSelf);
            Assert.False(GameHost.Logged("GameReadyComplete"));
            panel.DeleteGameobje();
            Assert.True(FrameDriver.RunUntil(() => GameHost.Logged("GameReadyComplete"), 2), "the game was not made ready");
            Assert.False(GameRecordDatas.RecordDatas.Records[world.RecordDataIndex].GuideNight);
            Assert.Contains("\"GuideNight\": false", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "gamerecords.json")));
        }

        [Fact]
        public void AGuardSpellsBulletFliesToItsWalkingTargetAndWaitsInAPause()
        {
            var world = Start();
            var tower = world.Terrain.TowerBases[0];
            BattleTests.Operate(tower, 0);
            var enemy = FirstEnemy(world);
            // The bullet prefabs are UI objects.
            Prefab("OrbitPart/ShouHuZhou.prefab").AddComponent<RectTransform>();
            // What ShouHuZhou.Cast sends (its SetAttackData), with the row the shipped skill table lacks.
            var data = tower.TopSoldiers[0].skillManager.Get(SkillNames.ArcherAttack).CreateBulletAttackData(BallisticType.TargetPoint, enemy);
            data.SkillConfig = new SkillConfig { ID = SkillNames.ShouHuZhou, Level = 1, FlySpeed = 600, BulletName = "ShouHuZhou" };
            data.Skill = SkillNames.ShouHuZhou;
            GameObject landed = null;
            data.OnMoveEnd = (d, bullet) => landed = bullet;
            world.Messenger.Broadcast(BattleWorldMsgID.BullteAttack, data);
            var bullet = world.Terrain.transform.Cast<Transform>().Last();
            Assert.StartsWith("ShouHuZhou_", bullet.name);
            FrameDriver.Step();
            world.Messenger.Broadcast(BattleWorldMsgID.GamePause);
            var paused = bullet.position;
            Assert.NotEqual(data.StartPos, paused);
            FrameDriver.RunFor(0.3f);
            Assert.Equal(paused, bullet.position);
            world.Messenger.Broadcast(BattleWorldMsgID.GameUnpause);
            Assert.True(FrameDriver.RunUntil(() => landed != null, 3), "the bullet never landed");
            Assert.Same(bullet.gameObject, landed);
            Assert.True((bullet.position - enemy.GetAttackedPos()).magnitude < 1, "landed at " + bullet.position);
        }

        [Fact]
        public void ANightSceneShowsItsNightObjectsAndEffectsAndLoadsNoLight()
        {
            GameObject day = null, night = null;
            var world = Start(terrain: t =>
            {
                t.LightType = Worlds.Battle.LightType.Night;
                var lamps = new GameObject("Lamps");
                lamps.transform.SetParent(t.transform, false);
                day = new GameObject("Day");
                night = new GameObject("Night");
                day.transform.SetParent(lamps.transform, false);
                night.transform.SetParent(lamps.transform, false);
                var sw = lamps.AddComponent<DayNightSwitchActive>();
                sw.DayObjs = new[] { day };
                sw.NightObjs = new[] { night };
            });
            Assert.False(day.activeSelf);
            Assert.True(night.activeSelf);
            var effect = Addressables.InstantiateAsync("OrbitPart/ShouHuZhou.prefab", world.Terrain.transform).WaitForCompletion().GetComponent<BulletDayNight>();
            effect.Init();
            Assert.Same(effect.Night, effect.Current);
            Assert.True(effect.Night.gameObject.activeSelf && !effect.Day.gameObject.activeSelf);
            Assert.False(GameHost.Logged("灯光类型"));
        }

        [Fact]
        public void TheScenesHintsGoOnceTheirStepIsDone()
        {
            Guide_FirstBuild build = null;
            Guide_FirstDispatch dispatch = null;
            Guide_NewSkill skill = null;
            var world = Start(terrain: t =>
            {
                build = Hint<Guide_FirstBuild>(t);
                build.Animator = build.gameObject.AddComponent<Animator>();
                dispatch = Hint<Guide_FirstDispatch>(t);
                skill = Hint<Guide_NewSkill>(t);
                skill.Animator = skill.gameObject.AddComponent<Animator>();
                skill.Skill = SkillNames.LeiPiJiNeng;
                skill.CastHero = new GameObject("CastHero");
                skill.CastHero.transform.SetParent(t.transform, false);
                skill.CastHero.SetActive(false);
            });
            var castHero = skill.CastHero;
            BattleTests.Operate(world.Terrain.TowerBases[0], 0);
            Assert.True(build == null, "the build hint stayed");
            Assert.True(dispatch != null);
            var enemy = FirstEnemy(world);
            Assert.True(dispatch == null, "the dispatch hint stayed");
            Press(KeyCode.Q);
            Assert.True(castHero.activeSelf);
            ClickMap(enemy.transform.position + new Vector3(60, 0, 0));
            Assert.True(skill == null && castHero == null, "the skill hint stayed");
        }

        /// <summary>
        /// The level as raid scene 190101001, its power bar (the boss strip panel's ANBS) as its prefab
        /// holds it: 80 souls fill it, souls fly at 2000, and what `ui` sets.
        /// </summary>
        private static BattleWorld Raid(Action<BossPowerUI> ui, Action<BattleSceneConfig> config)
        {
            return Start(c =>
            {
                c.SceneID = 190101001;
                var power = Prefab("Worlds/Battle/BossBloodStrip/Panel").transform.Find("ANBS").GetComponent<BossPowerUI>();
                typeof(BossPowerUI).GetField("PowerMax", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(power, 80);
                power.SoulSpeed = 2000;
                ui(power);
                config(c);
            });
        }

        [Fact]
        public void ABossShowsOnTheBossStripWithItsHpAndLeavesItWhenItDies()
        {
            // The level's recruits made bosses (LifeLevel 10).
            var world = Start(c => GlobalConfig.SoldierConfigs["玄武新兵"].LifeLevel = 10);
            var item = GameObject.Find("BossBloodStripPanel").GetComponent<BossBloodStripComps>().Item;
            var boss = FirstEnemy(world);
            Assert.Same(boss, item.SoldierBase);
            Assert.Equal((Vector3.one, MultiLanguage.ToCL(boss.Config.Name)), (item.transform.localScale, item.tName.text));
            boss.HP = boss.MaxHP / 4;
            FrameDriver.Step();
            Assert.Equal(0.25f, item.HPImg.fillAmount);
            boss.OnDeath(-1);
            Assert.Equal(Vector3.zero, item.transform.localScale);
        }

        [Fact]
        public void TheRaidBuffsTheTopTowerTypeFromItsCastTurnToItsEndTurnAndTheirKillsFillThePower()
        {
            // It casts on turn 1 and ends on turn 2; its buff 250 (a row the shipped buff table lacks) doubles attack power.
            var world = Raid(ui => ui.BossSkillCastTurns = new List<int> { 1, 2 },
                c => GlobalConfig.BuffIds[250] = new BuffId("250,4,ANBS,,,2,,0,0,1,0,ANBS,Attack power +100%."));
            var part = world.Part<BossRaidANBSPart>();
            var bar = GameObject.Find("BossBloodStripPanel/ANBS").transform.Find("Power").GetComponent<Image>();
            var tower = world.Terrain.TowerBases[0];
            BattleTests.Operate(tower, 0);
            var enemy = FirstEnemy(world);
            Time.timeScale = 4;
            Assert.True(FrameDriver.RunUntil(() => tower.TopSoldiers.All(s => s.buffManager.HaveBuffId(250)), 1), "the archers were not buffed");
            Assert.True(FrameDriver.RunUntil(() => part.Souls > 0, 6), "no soul reached the power bar");
            Assert.Equal((enemy.Bounty, enemy.Bounty / 80f), (part.Souls, bar.fillAmount));
            var builder = world.Part<SoldierBuilderManager>();
            Assert.True(FrameDriver.RunUntil(() => builder.CanDispatch, 3), "turn 2 could not be called");
            world.Messenger.Broadcast(BattleWorldMsgID.SoldierBuilder_Start, Vector3.zero);
            Assert.True(FrameDriver.RunUntil(() => !tower.TopSoldiers.Any(s => s.buffManager.HaveBuffId(250)), 2), "the buff outlasted turn 2");
            Assert.False(GameObject.Find("Canvas/terrain").transform.Find("ANBS_Spine").gameObject.activeSelf);
        }

        [Fact]
        public void OnTurn15TheRaidsBossComesDownItsPathAndItsHeadReplacesThePowerBar()
        {
            // The boss, ANBS (a row the shipped soldier table lacks: the recruit's with LifeLevel 10), on path 0.
            var world = Raid(ui => (ui.BossName, ui.PathLineBoss) = ("ANBS", 0), c =>
            {
                var rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Assets/Worlds/Battle/SoldierConfigs.csv"));
                var boss = rows[4].Replace("玄武新兵,Xuanwu Recruit,1,2,64,2,1,", "ANBS,ANBS,1,2,64,2,10,");
                GlobalConfig.SoldierConfigs.Add("ANBS", SoldierConfig.ToDict(string.Join("\n", rows.Take(4).Append(boss)))["ANBS"]);
            });
            // The raid scene's 15th turn: the level's first one numbered so.
            var builder = world.Part<SoldierBuilderManager>();
            builder.SoldierBuildConfigs.FindAll(r => r.TurnID == 1).ForEach(r => r.TurnID = 15);
            FirstEnemy(world);
            var boss = Enemies(world).Single(s => s.Config.SoldierType == "ANBS");
            Assert.Same(builder.Paths[0], boss.TerrainPath);
            var ui = GameObject.Find("BossBloodStripPanel/ANBS").transform;
            Assert.Equal((Vector3.one, Vector3.zero), (ui.Find("BossHead").localScale, ui.Find("Powers").localScale));
            Assert.Same(boss, GameObject.Find("BossBloodStripPanel").GetComponent<BossBloodStripComps>().Item.SoldierBase);
            float x = boss.LocalPos.x;
            Assert.True(FrameDriver.RunUntil(() => boss.LocalPos.x > x + 30, 3), "the boss did not walk its path");
        }

        /// <summary>
        /// The scene's story chain: a start on game ready with one step under it, left inactive
        /// for the chain to start.
        /// </summary>
        private static GameObject StoryStep(TerrainComps terrain, string name)
        {
            var root = new GameObject("StoryMode");
            root.transform.SetParent(terrain.transform, false);
            terrain.StoryModeRoot = root.transform;
            var start = new GameObject("Start");
            start.transform.SetParent(root.transform, false);
            start.AddComponent<StoryModeStart_GameReady>();
            var step = new GameObject(name);
            step.SetActive(false);
            step.transform.SetParent(start.transform, false);
            return step;
        }

        private static T Hint<T>(TerrainComps terrain) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.SetParent(terrain.transform, false);
            return go.AddComponent<T>();
        }
    }
}
