/*
 * Holds Inspector-assigned references to the settings panel's controls. SettingPartInput and
 * SettingPartOutput fetch these through the SettingPartPanel object, then read and update the
 * controls.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;


namespace Worlds.Login
{
    public class SettingPanelComps : MonoBehaviour
    {
        public Dropdown Language;

        public Dropdown Resolution;

        public Button Finish;
        public GameObject Panel;

        public Toggle FullScreen;
        public PanelEffect_1 PanelEffect;
        public Slider Music;
        public Slider Sound;
        
    }

}
