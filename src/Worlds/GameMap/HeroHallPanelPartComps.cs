/*
 * Holds the hero hall panel's scene references, which HeroHallPanelPartInput finds on the object
 * that HeroHallPanelPart names HeroHallPartPanel after instantiating it.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class HeroHallPanelPartComps : MonoBehaviour
    {
        public Transform HeroItemRows;
        public Transform HeroPointRows;
        
        public Button Close;
        public GameObject TipBox;
        public GameObject power_p;
        public GameObject power_m;
        public GameObject gUseText;
        public GameObject gResetHide;
        public GameObject Armor_p;
        public GameObject Armor_m;
        public Text TipText_Title;
        public Text TipText_Content;
        public Button ResetPoint;
        /// <summary>
        /// Wired to the same close handler as Close, so both buttons end in a HeroHall_Close
        /// broadcast.
        /// </summary>
        public Button Complete;
        public Button SelectHero;
        public Text TotalPoint;
        public Text hpText;
        public Text power_pText;
        public Text power_mText;
        public Text rrmorText;
        public Text reLiveText;
        public Text heroLv;
        public Text heroName;
        public Text heroDesc;
        public Image heroLvSlider;
        public Image heroIcon;
        public PanelEffect_1 PanelEffect;
    }
}
