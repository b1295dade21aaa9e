/*
 * Component that holds a build operation config on its object and has no logic.
 */
using UnityEngine;
using Worlds.Battle;

namespace Worlds.Battle
{
    public class TowerOperateComp : MonoBehaviour
    {
        public BuildOperateConfig Config; 
    }
}
