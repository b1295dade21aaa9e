/*
 * Holds the scene references for the cart panel, which both cart halves fetch from the object
 * named CartPanel; CardItem is the template cloned into content.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap {
    public class CartPartPanelComps: MonoBehaviour {
        public Button Close;
        public Button ViewClose;
        public Button BtnL;
        public Button BtnR;
        public PanelEffect_1 PanelEffect;
        public GameObject gView;
        public GameObject content;
        public GameObject CardItem;
        public Text tTip;
        public Scrollbar Scrollbar;
    }
}
