/*
 * Inspector references for the settings panel: quit, back, restart and close buttons, the panel
 * root, its show effect and the music and sound sliders.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.Battle
{
    public class SettingComps : MonoBehaviour
    {
        public Button Quit;
        public Button Back;
        public Button Restart;
        public Button Close;
        public GameObject Panel;

        public PanelEffect_1 PanelEffect;

        public Slider Music;
        public Slider Sound;
    }
}
