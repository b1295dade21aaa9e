/*
 * Settings panel references; Music and Sound are set from saved volumes on open, and
 * DuffiucltyText carries a MultiLanguageComp that shows the difficulty.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class SettingPanelComps : MonoBehaviour
    {
        public Button Quit;
        public Button Difficulty;
        public Text DuffiucltyText;
        public Button Close;
        public Dropdown Language;
        public PanelEffect_1 PanelEffect;
        public Slider Music;
        public Slider Sound;
    }
}
