/*
 * Inspector references to the camp panel's controls, read by CampPartInput and CampPartOutput
 * through the object named "CampPanel". Awake makes the main camera the world camera of the
 * Canvas, which must be on the same object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class CampPartPanelComps : MonoBehaviour
    {
        public Button Close;
        public Button btnReset;
        public Button btnScene;
        public Button CloseScene;
        /// <summary>
        /// The list order must match talent IDs, because element ID - 1 is refreshed for each
        /// talent.
        /// </summary>
        public List<TalentID> btnTalents;
        public EVLARO.Core.PanelEffect_5 PanelEffect;
        public Text StarText;
        public Animator CampAnimator;
        public Image AnimatorImage;
        public EVLARO.Core.PanelEffect_3 PanelEffectDayOrNight;
        public Transform Panel;
        public Transform contents;
        /// <summary>
        /// Holds one child per camp map, and CutCamp keeps only one of them active.
        /// </summary>
        public Transform gHuoPen;
        public Button btnDay;
        public Button btnNight;
        public GameObject mapPoint;

        private void Awake()
        {
            GetComponent<Canvas>().worldCamera = Camera.main;
        }
    }
}
