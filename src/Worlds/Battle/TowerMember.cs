/*
 * Base for tower parts: holds the owning tower, which only subclasses can set, and a world
 * reference.
 */
using EVLARO.Play;
using UnityEngine;
using Worlds.Battle;

namespace Worlds.Battle
{
    public class TowerMember : MonoBehaviour
    {
        public TowerBase Body { get; protected set; }
        protected BattleWorld _world;
    }
}
