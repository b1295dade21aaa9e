/*
 * Records on a soldier the TransferHole path pair it took, from x to y.
 */
using UnityEngine;
using Worlds.Battle;

namespace Worlds.Battle
{
    public class TransferComp : MonoBehaviour
    {
        public Vector2Int Path;
    }
}
