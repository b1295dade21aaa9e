/*
 * Holds inspector-assigned references to the encyclopedia panel's UI, grouped into a soldier tab
 * and a tower tab, for EncyclopediaPartOutput to fill after finding it on the scene object named
 * EncyclopediaPartPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using EVLARO.Core;

namespace Worlds.GameMap
{
    public class EncyclopediaPartPanelComps : MonoBehaviour
    {
        [System.Serializable]
        public class SoldierComps
        {
            public GameObject Panel;
            public GameObject RemarkBox;
            public Transform Grids;
            public Transform Pages;
            public Button Previous;
            public Button Next;
            public Image Icon;
            public Text Name;
            public Text Info;
            public Text RemarkText;
            public Text HP;
            public Text Power;
            public Text Magic;
            public Text Armor;
            public Text Kill;
            public Text Velocity;
        }
        [System.Serializable]
        public class TowerComps
        {
            public GameObject Panel;
            /// <summary>
            /// Each child is a row whose children carry EncyclopediaTowerItemComp; the row index
            /// gives the tower type and the column gives the level.
            /// </summary>
            public Transform TowersList;
            public Image Icon;
            public Text Name;
            public Text Info;
            /// <summary>
            /// Its children are looked up by the names hp, magic, physics, speed, range, armor and
            /// cd, and each has a Text as its second child.
            /// </summary>
            public Transform Fields;
            public Transform Skills;
            public GameObject SkillBox;
        }

        public SoldierComps SoldierPanel;
        public TowerComps TowerPanel;

        public Button Close;
        /// <summary>
        /// Child 0 is disabled while the tower tab is shown and child 1 while the soldier tab is
        /// shown.
        /// </summary>
        public Transform SwitchList;
        public PanelEffect_1 PanelEffect;
    }
}
