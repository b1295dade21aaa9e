/*
 * Plain data holders for battle soldiers: a soldier paired with its enemy type, a soldier paired
 * with a distance, and summon settings with position, path indices and a terrain path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    [System.Serializable]
    public class SoldierEnemy
    {
        public SoldierBase soldier;
        public SoldierEnemyType type;

        public SoldierEnemy(SoldierBase s, SoldierEnemyType t)
        {
            soldier = s;
            type = t;
        }
    }
    public class DistanceSoldier
    {
        public SoldierBase soldier;
        public float distance;
    }
    public class SummonSoldier
    {
        public string Call;
        public int CallNum;   //当前的可复活次数
        public Vector3 pos;
        public int PathID;   //可能存在两条路径出来一个兵
        public int RoadID;
        public int CurPathIdx;
        public bool playIdleAnima = true;
        public bool IsSummonSoldier = true;
        /// <summary>
        /// Starts as an empty list rather than null, so points can be added right away.
        /// </summary>
        public List<Vector3> TerrainPath= new List<Vector3>();
    }
}
