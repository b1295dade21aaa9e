/*
 * Serves as the battle map's scene root. It holds inspector references to paths, spawn points,
 * towers, flags, cores, landmines, light and weather, and offers lookups over them. Awake makes
 * sure the parent carries a WorldCanvasSizeByCameraView, and Start loads a light prefab and
 * ensures a TerrainRender exists. RandomLine picks an attack path by road number, and Clear tears
 * down towers and soldiers and empties the world's soldier and corpse lists.
 */
using System;
using EVLARO.Core;
using EVLARO.Play;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Experimental.Rendering.Universal;
using PelneVik;
using Light = UnityEngine.Experimental.Rendering.Universal.Light2D;
using static Worlds.Battle.BattleWorldMsgID;

namespace Worlds.Battle
{
    public class TerrainComps : MonoBehaviour
    {
        [Header("进攻路径父节点")]
        public Transform OffensivePaths;
        [Header("进攻路径提示")]
        public SoldierRoadManager soldierRoadManager;
        [Header("进攻方召唤技能固定出生点")]
        public Transform[] OffensiveSummonPoints;
        [Header("进攻方召唤技能固定出生点2")]
        public Transform[] OffensiveSummonSecondPoints;
        [Header("出生点父节点 第一个是自选的英雄 剩下的是名字和自带英雄对应")]
        public Transform BirthPoints;
        [Header("塔集合")]
        public TowerBase[] TowerBases;
        [Header("马车")]
        public Worlds.Battle.Cart.CartBase CartBases;
        [Header("旗帜集合")]
        public GameObject[] Flags;
        [Header("水晶集合")]
        public Transform[] DefeniveCores;
        [Header("隐藏路集合")]
        public List<HideRoadComps> HideRoads;
        [Header("英雄出生点集合")]
        public Transform[] HeroStartPoints;
        [Header("灯光类型")]
        public LightType LightType;
        [Header("剧情模式链条")]
        public Transform StoryModeRoot;
        public TerrainRender TerrainRender;
        [Header("天气系统")]
        public WeatherSystem WeatherSystem;
        [Header("初始天气")]
        public WeatherName Weather;
        [Header("Boss关卡")]
        public BossLevel BossLevel;
        [Header("地雷")]
        public Landmine[] Landmines;

        /// <summary>
        /// Returns the first tower whose TopSoldiers holds this soldier, or null when none does.
        /// </summary>
        public TowerBase FindTower(SoldierBase soldierBase)
        {
            return Array.Find(TowerBases, t=> t.TopSoldiers.Contains(soldierBase));
        }

        void Awake()
        {
            if (transform.parent.GetComponent<WorldCanvasSizeByCameraView>() == null)
            {
                transform.parent.gameObject.AddComponent<WorldCanvasSizeByCameraView>();
            }
        }

        void Start()
        {
            InitLight();
            if (TerrainRender == null)
                TerrainRender = gameObject.AddComponent<TerrainRender>();
        }

        /// <summary>
        /// This method is async void, so callers cannot wait for it. WeatherSystem is assigned and
        /// initialized only after the addressable instance has loaded.
        /// </summary>
        public async void InitWeather()
        {
            var obj = await Addressables.InstantiateAsync("Weather/Prefab/tianqixitong.prefab").Task;
            obj.name = "WeatherSystem";
            WeatherSystem = obj.GetComponent<WeatherSystem>();
            WeatherSystem.Init();
        }

        /// <summary>
        /// Loads a light prefab only for non-Night types, and only when no Light2D exists in the
        /// scene. The address comes from the lowercased type name, so Day gives light/day.prefab,
        /// and the light is placed last under this object's parent. Start returns before the load
        /// finishes.
        /// </summary>
        async void InitLight()
        {
            if (LightType != LightType.Night)
            {
                var l = GameObject.FindObjectOfType<Light>();
                if (l == null)
                {
                    var handle = Addressables.InstantiateAsync($"light/{LightType.ToString().ToLower()}.prefab", transform.parent);
                    var obj = await handle.Task;
                    obj.transform.SetAsLastSibling();
                    Debug.Log($"灯光类型:{LightType}");
                }
            }
        }

        public CurvyPath RandomLine(int roadID)
        {
            // The key matches by substring, so road 1 gives "_1", which also matches names
            // containing "_12". No match returns null.
            var key = "_" + roadID;
            var result = new List<Transform>();
            foreach (Transform child in OffensivePaths)
            {
                if (child.name.IndexOf(key) != -1)
                    result.Add(child);
            }
            if (result.Count == 0)
                return null;
            return CollectionHelper.Random(result).GetComponent<CurvyPath>();
        }

        public void Clear()
        {
            foreach (var item in TowerBases)
            {
                foreach (var spine in item.Spines)
                {
                    Destroy(spine.gameObject);
                }
                foreach (var soldier in item.TopSoldiers)
                {
                    if (soldier == null)
                        continue;
                    Destroy(soldier.gameObject);
                }
                item.TopSoldiers.Clear();
                foreach (var soldier in item.BottomSoldiers)
                {
                    if (soldier == null)
                        continue;
                    Destroy(soldier.gameObject);
                }
                item.BottomSoldiers.Clear();
                // Resets each tower to its initial config, at that config's own level, after its
                // spine objects and soldiers are destroyed.
                item.ResetConfig(item.InitialConfig, item.InitialConfig.Level);
            }

            // Soldiers still under the terrain are killed with the TowerSell death type rather
            // than destroyed directly.
            foreach (var soldier in transform.GetComponentsInChildren<SoldierBase>())
            {
                soldier.OnDeath(0, DeathType.TowerSell, SkillNames.None, 0);
            }

            var world = WorldBase.Current;
            world.Part<DataManager>().Soldiers.Clear();
            world.Part<DataManager>().Corpses.Clear();
        }
    }

    public static class LightHelper
    {
        public static bool IsNight(LightType t)
        {
            // Night and NightRain count as night, and any other type returns false.
            return new List<LightType> { LightType.Night, LightType.NightRain }.Contains(t);
        }
    }
}
