/*
 * An empty component that only marks a soldier page object; it carries no state or behavior.
 */
using UnityEngine;

namespace Worlds.GameMap
{
    public class EncyclopediaSoldierPageComp : MonoBehaviour
    {
    }
}
