/*
 * Manages the active weather effects of a battle scene. Init picks a random wind direction from
 * the scene config, turns the terrain flags to match it and shows the terrain's weather, or Night
 * for night raids and Sunny otherwise. Show loads a weather prefab asynchronously through
 * Addressables, rotates it by the wind angle, tells the main panel and adds it to EnableWeathers.
 * loadingWeathers and loadToken let Remove discard a load still in flight. WindDirectionHelper
 * maps a wind direction to a flag animation name and a rotation angle.
 */
using System.Collections.Generic;
using EVLARO.Play;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Playables;
using Worlds.Battle;
using Worlds.Battle.Bullet;
using Worlds.GameMap;
using Weather = Worlds.Battle.Weather;
using WeatherType = Worlds.Battle.WeatherType;

public class WeatherSystem : MonoBehaviour
{
    [Header("启用的天气特效")]
    [SerializeField]
    private List<Weather> EnableWeathers = new List<Weather>();

    private int randomWD;
    private readonly Dictionary<WeatherName, int> loadingWeathers = new Dictionary<WeatherName, int>();
    private int loadToken;
    [Header("风向")]
    [SerializeField]
    private WindDirection wind;
    
    
    private BattleWorld world;
    public void Init()
    {
        world = WorldBase.Current as BattleWorld;
        
        // Integer Random.Range excludes the upper bound, so every index is possible; an empty
        // array makes the next line throw.
        randomWD = Random.Range(0, world.SceneConfig.WindDirection.Length);
        wind = world.SceneConfig.WindDirection[randomWD];
        
        FlagShow();
        
        if (world.Terrain.Weather == WeatherName.Default)
        {
            if (world.SceneConfig.SceneMode == SceneMode.NightRaid)
            {
                Show(WeatherName.Night);
            }
            else
            {
                Show(WeatherName.Sunny);
            }
        }
        else
        {
            Show(world.Terrain.Weather);
        }
    }

    public void FlagShow()
    {
        if (world.Terrain.Flags != null)
        {
            for (var i = 0; i < world.Terrain.Flags.Length; i++)
            {
                // Only E and W have a flag animation, so other directions leave the flags as they
                // are.
                if (WindDirectionHelper.GetFlagAnimaName(wind) != "")
                {
                    world.Terrain.Flags[i].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, WindDirectionHelper.GetFlagAnimaName(wind), true);
                }
            }
        }
    }
    
    /// <summary>
    /// 显示一个天气
    /// </summary>
    /// <param name="wn">天气类型</param>
    public async void Show(WeatherName wn)
    {
        // Default has no prefab; Init maps it to Night or Sunny before calling here.
        if (wn == WeatherName.Default) return;

        var weather = EnableWeathers.Find(w => w.WeatherName == wn);
        // A weather already shown or still loading is not loaded a second time.
        if (weather != null || loadingWeathers.ContainsKey(wn))
        {
            Debug.LogWarning($"[Weather]已经存在此天气, {wn}");
            return;
        }
        
        // Each load gets a fresh token, and after the await the entry must still hold it, or the
        // result belongs to a request that Remove cancelled.
        var token = ++loadToken;
        loadingWeathers[wn] = token;
        GameObject obj = null;
        try
        {
            // The prefab key is built from the enum name, and the instance is placed under this
            // transform in local space.
            obj = await Addressables.InstantiateAsync($"Weather/Prefab/{wn}.prefab", transform, false, true).Task;
            obj.SetActive(true);
            //风向
            obj.transform.localEulerAngles = new Vector3(0,0,WindDirectionHelper.GetWD(wind));
            weather = obj.GetComponent<Weather>();
        }
        catch
        {
            // A failed load only logs here; the token check still runs, and the null check below
            // then stops it.
            Debug.LogWarning($"[Weather]天气实例化失败, {wn}");
        }

        // Drop the result when Remove ran, or a newer Show started, during the load.
        if (!loadingWeathers.TryGetValue(wn, out var t) || t != token)
        {
            if (obj != null) Object.Destroy(obj);
            return;
        }
        // Clearing the entry lets the same weather be requested again after a later Remove.
        loadingWeathers.Remove(wn);

        // Reached when instantiation threw or the prefab has no Weather component.
        if (obj == null || weather == null)
        {
            Debug.LogError($"[Weather]天气实例化失败, {wn}");
            return;
        }
        
        // The main panel is told about the weather before it joins EnableWeathers.
        world.Part<MainPanel>().BuffChange(weather);
        EnableWeathers.Add(weather);
        Debug.Log($"[Weather]显示天气, {wn}");
    }

    /// <summary>
    /// 移除天气,根据天气名字
    /// </summary>
    /// <param name="wn"></param>
    public void Remove(WeatherName wn)
    {
        // Dropping the loading entry makes an in-flight Show destroy its result when the load
        // finishes.
        loadingWeathers.Remove(wn);
        // FindAll copies the matches first, so removing from EnableWeathers inside ForEach does
        // not disturb the iteration.
        EnableWeathers.FindAll(w => w.WeatherName == wn).ForEach(w =>
        {
            Object.Destroy(w.gameObject);
            EnableWeathers.Remove(w);
        });
    }

    public bool Contains(WeatherType type)
    {
        // True when any shown weather has the given type; weathers still loading do not count.
        return EnableWeathers.Find(w => w.WeatherType == type) != null;
    }
}

public static class WindDirectionHelper
{
    public static string GetFlagAnimaName(WindDirection wind)
    {
        switch (wind)
        {
            case WindDirection.E: return "Initial_E";
            case WindDirection.W: return "Initial_W";
            case WindDirection.North: return "";
            case WindDirection.South: return "";
            case WindDirection.EastNorth: return "";
            case WindDirection.EastSouth: return "";
            case WindDirection.WestNorth: return "";
            case WindDirection.WestSouth: return "";
           
        }

        // Values not listed above get no animation.
        return "";
    }
    
    public static int GetWD(WindDirection wind)
    {
        switch (wind)
        {
            // Angles are z rotations in degrees applied to the weather object, with W at 0 and E
            // at 180.
            case WindDirection.E: return 180;
            case WindDirection.W: return 0;
            case WindDirection.North: return -90;
            case WindDirection.South: return 90;
            case WindDirection.EastNorth: return -135;
            case WindDirection.EastSouth: return 135;
            case WindDirection.WestNorth: return -40;
            case WindDirection.WestSouth: return 45;
           
        }

        // Values not listed above get no rotation.
        return 0;
    }
}
