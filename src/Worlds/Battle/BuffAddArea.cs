/*
 * A trigger area that adds buffs to soldiers entering it and never removes them on exit. Entrants
 * pass three filters: faction, a non-zero first BaseHP unless NoLife is set, and moving type. Each
 * ID in BuffIds is then added, credited to FromSoldier's skill when set, otherwise as a talent.
 */
using EVLARO.Core;
using System;
using UnityEngine;

namespace Worlds.Battle
{
    public class BuffAddArea : MonoBehaviour
    {
        public Faction[] Factions;
        public int[] BuffIds;
        public bool NoLife;
        public MovingType[] MovingType;

        //来源
        public SoldierBase FromSoldier;
        public SkillNames FromSoldierSkill;
        private void Awake()
        {
            // Puts the area on the Terrain layer, which decides which colliders can trigger it.
            gameObject.layer = Layers.Terrain;
        }
        private void OnTriggerEnter2D(Collider2D other)
        {
            SoldierBase soldierBase = other.GetComponent<SoldierBase>();
            if (soldierBase == null)
                return;

            // A null Factions or MovingType array accepts any value. An empty array rejects every
            // soldier.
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

            onEnter(soldierBase);
        }

        private void onEnter(SoldierBase soldierBase)
        {
            // A null BuffIds adds nothing. Duplicate IDs are each passed to the buff manager.
            for (int i = 0, max = BuffIds == null ? 0 : BuffIds.Length; i < max; i++)
            {
                if(FromSoldier)
                {
                    soldierBase.buffManager.AddFromSoldier(FromSoldier, FromSoldierSkill, BuffIds[i]);
                }
                else
                {
                    soldierBase.buffManager.AddFromTalent(BuffIds[i]);
                }
            }
        }
    }
}
