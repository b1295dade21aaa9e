/*
 * Holds inspector-assigned references to the prompt box panel's buttons, Archive and Exit objects,
 * panel effect and an untyped object.
 */
namespace Worlds.Login
{
    using EVLARO.Core;
    using UnityEngine;
    using UnityEngine.UI;
    
    public class PromptBoxPanelComps:MonoBehaviour
    {
        public Button aBtnY;
        public Button eBtnY;
        public Button BtnN;
        public GameObject Archive;
        public GameObject Exit;
        public PanelEffect_1 PanelEffect;
        public object Obj;
    }
}
