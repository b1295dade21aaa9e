using EVLARO.Core;
using UnityEngine;
using Worlds.Battle;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class SilenceArea : MonoBehaviour
    {
        void Awake()
        {
            gameObject.layer = 19;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            SoldierBase soldierBase = other.GetComponent<SoldierBase>();
            // Only attackers are silenced.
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
            soldierBase.IsSilence = true;
        }


        void onExit(SoldierBase soldierBase)
        {
            // Leaving clears silence outright, even if the soldier is still inside another silence
            // area.
            soldierBase.IsSilence = false;
        }
    }
}
