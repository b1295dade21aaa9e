/*
 * Holds inspector-assigned panel references for SoldierBuilderManagerOutput, with each TipN paired
 * to TipTextN and the list parent holding the send-troops entries.
 */
using System.Collections.Generic;
using EVLARO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    public class SoldierBuilderManagerPanelComps : MonoBehaviour
    {
        public Transform Tip1;
        public Transform Tip2;
        public Transform Tip3;
        public Transform Tip4;
        public Transform List;
        public Text TipText1;
        public Text TipText2;
        public Text TipText3;
        public Text TipText4;
        public Text BountyText;
        public GameObject Bounty;
    }
}
