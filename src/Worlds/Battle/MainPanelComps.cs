/*
 * Holds inspector references for the main HUD, which MainPanelInput and MainPanelOutput read:
 * buttons, stat texts, the skill list, the weather buff and the time-speed slider.
 */
using EVLARO;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class MainPanelComps : MonoBehaviour
    {
        public GameObject Panel;

        public Button SoldierBuildStart;
        public Button Pause;

        public Button GuideNight;

        public Text HP;
        public Text Gold;
        public Text Turn;
        public Text DebugInfo;
        public RectTransform PlayerSkillList;
        public RectTransform Forward;
        public WeatherBuff weatherBuff;

        public Slider TimeSpeed;
    }
}
