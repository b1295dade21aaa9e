/*
 * Holds the help panel's button and effect references, which both help part classes find on the
 * object named HelpPanel.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class HelpPanelComps : MonoBehaviour
    {
        public Button Close;
        public Button Url;
        public Button DiscordUrl;
        public PanelEffect_1 PanelEffect;
    }

}
