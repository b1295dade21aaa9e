/*
 * Keeps a list of each distinct soldier whose collider has entered this circular trigger. Radius
 * reads and writes the required CircleCollider2D directly, and this class only adds entries, with
 * nothing removed on exit.
 */
using EVLARO.Core;
using EVLARO.Play;
using System.Collections.Generic;
using UnityEngine;
using Worlds.Battle;

namespace Worlds.Battle
{
    [RequireComponent(typeof(CircleCollider2D))]
    [RequireComponent(typeof(Rigidbody2D))]
    public class RangeDetect : MonoBehaviour
    {
        public List<SoldierBase> Soldiers = new List<SoldierBase>();

        public float Radius
        {
            get { return GetComponent<CircleCollider2D>().radius; }
            set { GetComponent<CircleCollider2D>().radius = value; }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            SoldierBase soldierBase = other.GetComponent<SoldierBase>();
            if (soldierBase && !Soldiers.Contains(soldierBase))
            {
                Soldiers.Add(soldierBase);
            }
        }
    }
}
