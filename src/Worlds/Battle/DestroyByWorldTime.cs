/*
 * Destroys its object once battle world time has advanced by Delay past the moment Start runs, so
 * the wait follows world time rather than frame time.
 */
using EVLARO.Play;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class DestroyByWorldTime : MonoBehaviour
    {
        public float Delay;
        private BattleWorld _world;

        private void Awake()
        {
            _world = WorldBase.Current as BattleWorld;
        }

        void Start()
        {
            StartCoroutine(destroy());
        }

        IEnumerator destroy()
        {
            // A Delay of zero or less fails the loop test at once and destroys the object on the
            // first pass.
            float endTime = _world.WorldTime + Delay;
            while (_world.WorldTime < endTime)
            {
                yield return null;
            }
            Destroy(gameObject);
        }
    }
}
