/*
 * Toggles scene objects once at start to match the current battle's light type. Day objects are
 * active only under Day and night objects only under Night, so any other light type, such as
 * NightRain, turns both sets off.
 */
using UnityEngine;
using Worlds.Battle;

namespace Worlds.Battle
{
    public class DayNightSwitchActive : MonoBehaviour
    {
        public GameObject[] DayObjs;
        public GameObject[] NightObjs;

        void Start()
        {
            var world = EVLARO.Play.WorldBase.Current as BattleWorld;
            if (world != null)
            {
                foreach (var item in DayObjs)
                {
                    item.SetActive(world.Terrain.LightType == LightType.Day);
                }
                foreach (var item in NightObjs)
                {
                    item.SetActive(world.Terrain.LightType == LightType.Night);
                }
            }
        }
    }
}
