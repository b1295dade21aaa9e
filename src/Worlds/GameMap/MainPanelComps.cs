/*
 * Holds the main panel's buttons, texts, badges and animator, set in the inspector and looked up
 * by name through GameObject.Find("MainPanel"). When the object wakes, the canvas is given the
 * main camera.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class MainPanelComps : MonoBehaviour
    {
        public Button Hero;
        public Button Equip;
        public Button Setting;
        public Button Book;
        public Button Score;
        public Button Help;
        public Button Camp;
        public Text Star;
        public Text HeroPint;
        public Text TalentPint;
        public Image HeroIcon;
        public MainPanelAnim mainPanelAnim;
        public GameObject PointBG;
        public GameObject EquipPoint;
        public GameObject HeroPoint;
        public Animator CampAnimator;
        private void Awake()
        {
            // Needs a Canvas on this same object and a camera tagged MainCamera.
            GetComponent<Canvas>().worldCamera = Camera.main;
        }
    }
}
