/*
 * Holds Inspector-assigned references to the version panel. VersionPartInput and VersionPartOutput
 * read them through the VersionPartPanel object. Content is the parent under which the update
 * entries are instantiated.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;


namespace Worlds.Login
{
    public class VersionPanelComps : MonoBehaviour
    {
        public Button Finish;
        public Button UpdateLog;
        public Button DevelopPlan;
        public Text Tittle;
        public Text VersionText;
        public GameObject Panel;

        public GameObject UpdateLogPanel;
        public GameObject DevelopPlanPanel;

        public GameObject DP_Select;
        public GameObject UL_Select;

        public PanelEffect_1 PanelEffect;

        public Transform Content;
    }

}
