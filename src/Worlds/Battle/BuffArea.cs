/*
 * A trigger area that adds buffs while soldiers are inside it and removes them when they leave.
 * Entry passes through faction, life (first BaseHP non-zero unless NoLife), moving-type and
 * IgnoreSoldier filters. Then each BuffIds entry is added, credited to FromSoldier's skill if set,
 * otherwise as a talent. Exit runs the faction, life and moving-type checks, then removes every
 * listed buff ID.
 */
using System;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class BuffArea : MonoBehaviour
    {
        public List<string> IgnoreSoldier = new List<string>();
        public Faction[] Factions;
        public int[] BuffIds;
        public bool NoLife;
        public MovingType[] MovingType;

        //来源
        public SoldierBase FromSoldier;
        public SkillNames FromSoldierSkill;
        private void Awake()
        {
            // The Terrain layer decides which colliders can trigger this area.
            gameObject.layer = Layers.Terrain;
        }
        private void OnTriggerEnter2D(Collider2D other)
        {
            SoldierBase soldierBase = other.GetComponent<SoldierBase>();
            if (soldierBase == null)
                return;

            if (Factions != null && Array.IndexOf(Factions, soldierBase.Faction) == -1)
            {
                return;
            }

            if (!NoLife && soldierBase.Config.BaseHP[0] == 0)
                return;

            if (MovingType != null && Array.IndexOf(MovingType, soldierBase.MovingType) == -1)
            {
                return;
            }
            
            // Matched against the soldier's config SoldierType string. The list starts empty, so
            // nothing is ignored by default.
            if ( IgnoreSoldier.Contains(soldierBase.Config.SoldierType) )
            {
                return;
            }

            onEnter(soldierBase);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            SoldierBase soldierBase = other.GetComponent<SoldierBase>();
            if (soldierBase == null)
                return;

            if (Factions != null && Array.IndexOf(Factions, soldierBase.Faction) == -1)
            {
                return;
            }

            if (!NoLife && soldierBase.Config.BaseHP[0] == 0)
                return;

            if (MovingType != null && Array.IndexOf(MovingType, soldierBase.MovingType) == -1)
            {
                return;
            }

            onExit(soldierBase);
        }

        private void onEnter(SoldierBase soldierBase)
        {
            for (int i = 0, max = BuffIds == null ? 0 : BuffIds.Length; i < max; i++)
            {
                if (FromSoldier == null)
                {
                    soldierBase.buffManager.AddFromTalent(BuffIds[i]);
                }
                else
                {
                    soldierBase.buffManager.AddFromSoldier(FromSoldier, FromSoldierSkill, BuffIds[i]);
                }
            }
        }

        private void onExit(SoldierBase soldierBase)
        {
            for (int i = 0, max = BuffIds == null ? 0 : BuffIds.Length; i < max; i++)
            {
                // Removal is by buff ID alone, whether the buff was added here as a talent or from
                // a soldier.
                soldierBase.buffManager.Remove(BuffIds[i]);
            }
        }
    }
}
