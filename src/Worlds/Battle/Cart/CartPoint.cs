/*
 * Tracks the soldiers standing at one cart point. SoliderCount prunes null and dead entries from
 * the list before counting.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle.Cart
{
    public class CartPoint : MonoBehaviour
    {
        public int SoliderCount 
        { 
            get
            {
                Soldiers = Soldiers.FindAll(s => s != null && s.IsDeath == false);
                return Soldiers.Count;
            }
        }

        public List<SoldierBase> Soldiers = new List<SoldierBase>();
    }
}
