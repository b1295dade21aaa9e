/*
 * Holds the inspector-assigned references of the game mode panel. DefaultPanel is marked
 * Serializable so Unity shows and saves its fields as one group on this component, and
 * GameModeSelectItemComp reaches the tip objects through Default.
 */
using EVLARO.Core;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class GameModeSelectPanelComps : MonoBehaviour
    {
        public Button Close;
        public DefaultPanel Default;

        public PanelEffect_1 PanelEffect; 


        [Serializable]
        public class DefaultPanel
        {
            public GameObject Panel;
            public Button Join;
            public Button Diffiuclty;
            public Image Icon;
            public Text Name;
            public Text Details;
            public Text Mode;
            public Transform ModeScore;
            public Transform ModeScoreBG;
            public Transform DiffiucltyRecord;
            public Toggle Default;
            public Toggle Hero;
            public Toggle Steel;
            public Toggle NightRaid;

            public GameObject DisableLv_Hero;
            public GameObject DisableTowers;

            public Text DisableLv;
            public Text DisableHero;
            public GameObject DifTip;
            public GameObject ModeTip;

            public Text DifTip_Text;
            public Text ModeTip_Text;
        }
    }
}
