/*
 * Marks a tower as imprisoned for a span of battle world time. Init attaches this object under the
 * tower, one unit below it, and a coroutine sets IsImprison, waits until world time passes the
 * end, then clears the flag and destroys this object.
 */
using EVLARO.Play;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Worlds.Battle;

namespace Worlds.Battle
{
    public class ImprisonTower : MonoBehaviour
    {
        public void Init(float time, TowerBase towerBase)
        {
            // Position is set before parenting, and assigning transform.parent keeps the world
            // position.
            transform.position = towerBase.transform.position + Vector3.down;
            transform.parent = towerBase.transform;
            transform.SetAsLastSibling();
            StartCoroutine(destroy(time, towerBase));
        }

        IEnumerator destroy(float time, TowerBase towerBase)
        {
            towerBase.IsImprison= true;
            BattleWorld world = WorldBase.Current as BattleWorld;
            float endTime = world.WorldTime + time;
            while (world.WorldTime < endTime)
            {
                yield return null;
            }
            towerBase.IsImprison = false;
            Destroy(gameObject);
        }
    }
}
