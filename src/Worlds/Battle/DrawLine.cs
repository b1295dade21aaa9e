/*
 * Holds an ordered list of transforms as a path. The indexer returns each point's live world
 * position, and Length returns the point count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class DrawLine : MonoBehaviour
    {
        public List<Transform> Path = new List<Transform>();
        public Color color = Color.green;

        public Vector3 Offset;

        public Vector3 this[int i]
        {
            get { return Path[i].position; }
        }

        public int Length
        {
            get { return Path.Count; }
        }
    }
}
