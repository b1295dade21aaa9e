/*
 * Silences offensive soldiers while they are inside any of these areas. A static count per
 * soldier, shared by all instances, tracks how many areas it is in: entering increments it and
 * sets IsSilence, and leaving decrements it. For example, entering areas A and B gives 2, and
 * leaving A gives 1 while the soldier stays silent. Leaving B then removes the entry and clears
 * IsSilence.
 */
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class SilenceArea : MonoBehaviour
    {
        private static readonly Dictionary<SoldierBase, int> silenceCounts = new Dictionary<SoldierBase, int>();
        void Awake()
        {
            gameObject.layer = Layers.Terrain;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            SoldierBase soldierBase = other.GetComponent<SoldierBase>();
            if (soldierBase != null && soldierBase.Faction == Faction.Offensive)
            {
                onEnter(soldierBase);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            SoldierBase soldierBase = other.GetComponent<SoldierBase>();
            if (soldierBase != null && soldierBase.Faction == Faction.Offensive)
            {
                onExit(soldierBase);
            }
        }

        void onEnter(SoldierBase soldierBase)
        {
            int count;
            // A missing entry leaves count at 0, so the first area gives 1.
            silenceCounts.TryGetValue(soldierBase, out count);
            silenceCounts[soldierBase] = count + 1;
            soldierBase.IsSilence = true;
        }


        void onExit(SoldierBase soldierBase)
        {
            // Silence is cleared only once the soldier has left every silence area.
            int count;
            if (silenceCounts.TryGetValue(soldierBase, out count) && count > 1)
            {
                silenceCounts[soldierBase] = count - 1;
                return;
            }
            silenceCounts.Remove(soldierBase);
            soldierBase.IsSilence = false;
        }
    }
}
