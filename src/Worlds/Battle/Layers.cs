/*
 * Maps factions to Unity layer indices for soldiers and for alert triggers.
 */
using EVLARO;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public static class Layers
    {
        public const int Default = 0;
        public const int SoldierOffense = 14;
        public const int SoldierDefense = 15;
        public const int AlertOffense = 16;
        public const int AlertDefense = 17;
        public const int AlertOffenseAndDefense = 18;
        public const int Terrain = 19;

        /// <summary>
        /// Offensive maps to 14 and Defender maps to 15; any other faction maps to Default 0.
        /// </summary>
        public static int SoldierFaction2Level(Faction faction)
        {
            if (faction == Faction.Offensive)
            {
                return SoldierOffense;
            }

            if (faction == Faction.Defender)
            {
                return SoldierDefense;
            }

            return Default;
        }

        /// <summary>
        /// 小怪死亡警告阵营对应层级
        /// </summary>
        /// <returns></returns>
        public static int AlertFactions2Level(Faction[] factions)
        {
            // Both factions map to 18, and Defender alone maps to AlertOffense (16). Anything
            // else, including Offensive alone or an empty array, maps to AlertDefense (17).
            if (System.Array.IndexOf(factions, Faction.Defender) > -1 && System.Array.IndexOf(factions, Faction.Offensive) > -1)
            {
                return AlertOffenseAndDefense;
            }
            else if (System.Array.IndexOf(factions, Faction.Defender) > -1)
            {
                return AlertOffense;
            }
            else
            {
                return AlertDefense;
            }
        }
    }
}
