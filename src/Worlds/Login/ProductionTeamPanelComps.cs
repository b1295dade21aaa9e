/*
 * Inspector-set references for the credits panel: ProductionTeamInput reads the buttons and
 * ProductionTeamOutput reads Panel.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.Login
{
    public class ProductionTeamPanelComps : MonoBehaviour
    {
        public Button BtnBack;
        public Button BtnBi;
        public Button BtnWb;
        public Button BtnTt;
        public GameObject Panel;
        public PanelEffect_1 PanelEffect;
    }
}
