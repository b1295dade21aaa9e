/*
 * Scene references for the difficulty panel: three difficulty buttons, Close, and the show/hide
 * effect.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;
namespace Worlds.GameMap {
    public class DiffiucltySelectPartPanelComps : MonoBehaviour {
        public Button Diffiuclty_0;
        public Button Diffiuclty_1;
        public Button Diffiuclty_2;
        public Button Close;
        public PanelEffect_1 PanelEffect;
    }
}
