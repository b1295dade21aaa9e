/*
 * Holds the story panel's talk bubble UI and black-border effect so other story code can reach
 * them.
 */
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    public class StoryModePanelComps : MonoBehaviour
    {
        public StoryModeTalkUIComp TaskComp;
        public PanelEffect_4 BlackBorderAnim;
    }
}
