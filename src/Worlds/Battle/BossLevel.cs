/*
 * Holds one serialized Boss string on a scene object, with no logic.
 */
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 等级
    /// </summary>
    public class BossLevel : MonoBehaviour
    {
        public string Boss;
    }
}
