/*
 * Holds the icon, button and name label of one soldier list entry.
 */
using UnityEngine.UI;
using UnityEngine;
using EVLARO.Play;

namespace Worlds.Battle.ManualSoldierBuild
{
    public class SoldierListItem : MonoBehaviour
    {
        public Image Icon;
        public Button Btn;
        public Text Name;
    }
}
