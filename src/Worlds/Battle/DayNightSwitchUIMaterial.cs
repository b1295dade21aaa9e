/*
 * Sets the materials of UI graphics once, in Awake, to suit the current battle's light type. Each
 * item pairs a graphic with a day and a night material. A missing material, or any light type
 * other than Day or Night, leaves that graphic's material as it is.
 */
using UnityEngine;
using UnityEngine.UI;
using Worlds.Battle;

namespace Worlds.Battle
{
    public class DayNightSwitchUIMaterial : MonoBehaviour
    {
        public DayNightSwitchUIMaterialItem[] Items;
        void Awake()
        {
            var world = EVLARO.Play.WorldBase.Current as BattleWorld;
            if (world != null)
            {
                foreach (var item in Items)
                {
                    switch (world.Terrain.LightType)
                    {
                        case LightType.Day:
                            {
                                if (item.Day != null)
                                    item.Graphic.material = item.Day;
                                break;
                            }
                        case LightType.Night:
                            {
                                if (item.Night != null)
                                    item.Graphic.material = item.Night;
                                break;
                            }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marked serializable so arrays of it can be edited in the Unity inspector as part of
    /// DayNightSwitchUIMaterial.
    /// </summary>
    [System.Serializable]
    public class DayNightSwitchUIMaterialItem
    {
        public Graphic Graphic;
        public Material Day;
        public Material Night;
    }
}
