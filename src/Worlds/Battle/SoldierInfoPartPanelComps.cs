/*
 * Holds the serialized references to every widget of the info panel, so the output code can toggle
 * rows and write text without looking up children. Each stat has a row object to show or hide and,
 * for most stats, a Text for its value.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.Battle
{
    public class SoldierInfoPartPanelComps : MonoBehaviour
    {
        /// <summary>
        /// Box is hidden when the output is built and is not used again in the shown code.
        /// </summary>
        public GameObject Box;
        public GameObject HP;
        public GameObject Maxhp;
        public GameObject Power_P;
        public GameObject Power_M;
        public GameObject Armor_P;
        public GameObject Armor_M;
        public GameObject Range;
        public GameObject Speed;
        public GameObject CD;
        public GameObject CoreAttack;
        public GameObject Summary;
        
        public Image Icon;
        public Image Rate;
        
        public Text Name;
        public Text HP_Text;
        public Text Maxhp_Text;
        public Text Power_P_Text;
        public Text Power_M_Text;
        public Text Armor_P_Text;
        public Text Armor_M_Text;
        public Text Range_Text;
        public Text AttackSpeed_Text;
        public Text CD_Text;
        public Text CoreAttack_Text;
        public Text Summary_Text;
        
        /// <summary>
        /// Range_RT and MoveRange_RT are the attack-range and move-range rings, resized to an
        /// ellipse around the selected tower.
        /// </summary>
        public RectTransform Range_RT;
        public RectTransform MoveRange_RT;
        public PanelEffect_3 PanelEffect;
        public Text DebugText;
    }    
}
