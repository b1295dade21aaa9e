/*
 * Moves offensive soldiers between attack paths. While a soldier stays in the trigger and its
 * PathID matches the x of a Path2Path pair, it is placed at Exit_T, switched to the pair's y path
 * and tagged with a TransferComp. For example, the pair (2, 5) sends a path 2 soldier onto path 5.
 */
using EVLARO.Core;
using EVLARO.Play;
using System.Collections.Generic;
using UnityEngine;
using Worlds.Battle;

namespace Worlds.Battle
{
    public class TransferHole : MonoBehaviour
    {
        [Header("出口")]
        public Transform Exit_T;
        [Header("路径转换")]
        public List<Vector2Int> Path2Path;

        void Awake()
        {
            gameObject.layer = Layers.Terrain;
        }
        private void OnTriggerStay2D(Collider2D other)
        {
            var soldier = other.GetComponent<SoldierBase>();
            var path = Path2Path;
            if (soldier != null && soldier.Faction == Faction.Offensive && path.Exists(p => p.x == soldier.PathID))
            {
                onEnter(soldier);
            }
        }

        void onEnter(SoldierBase soldier)
        {
            var world = WorldBase.Current as BattleWorld;
            var path = Path2Path.Find(p => p.x == soldier.PathID);
            soldier.gameObject.AddComponent<TransferComp>().Path = path;
            // PathID and TerrainPath must change, and the soldier must move, before FindPathIndex
            // searches the new path from LocalPos.
            soldier.PathID = path.y;
            soldier.TerrainPath = world.Part<SoldierBuilderManager>().Paths[soldier.PathID];
            
            soldier.transform.position = Exit_T.position;
            soldier.moveComponent.CurPathIdx = SoldierBase.FindPathIndex(soldier.TerrainPath, soldier.LocalPos);
            soldier.moveComponent.IsMoveToEnd = false;
            // Toggling the object off and on runs its components' OnDisable and OnEnable
            // callbacks.
            soldier.gameObject.SetActive(false);
            soldier.gameObject.SetActive(true);
        }
    }
}
