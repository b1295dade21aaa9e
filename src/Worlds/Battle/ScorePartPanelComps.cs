/*
 * Inspector references for the achievement popup: its show effect, icon and texts.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.Battle
{
    public class ScorePartPanelComps : MonoBehaviour
    {
        public PanelEffect_3 PanelEffect;
        public Image Icon;
        public Text Name;
        public Text Info;
    }
}
