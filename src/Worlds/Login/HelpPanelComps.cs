/*
 * Scene references for the help panel: its close button, two link buttons and its show/hide
 * effect.
 */
using UnityEngine;
using UnityEngine.UI;
using EVLARO.Core;
namespace Worlds.Login
{
    public class HelpPanelComps : MonoBehaviour
    {
        public Button Close;
        public Button Url;
        public Button DiscordUrl;
        public PanelEffect_1 PanelEffect;

    }
}
