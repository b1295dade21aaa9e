/*
 * Tags a tab switch object with the EncyclopediaPanelType it stands for.
 */
using UnityEngine;

namespace Worlds.GameMap
{
    public class EncyclopediaSwitchItemComp : MonoBehaviour
    {
        public EncyclopediaPanelType PanelType;
    }
}
