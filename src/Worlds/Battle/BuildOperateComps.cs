/*
 * Holds the inspector references for the build menu panel; BuildOperateInput fetches this
 * component from the "BuildOperatePanel" object.
 */
using UnityEngine;
using UnityEngine.UI;
using EVLARO.Core;

namespace Worlds.Battle
{
    public class BuildOperateComps : MonoBehaviour
    {
        public RectTransform Panel;
        public RectTransform Range;
        public Transform Items;

        public Tips Tip_Top;
        public Tips Tip_Bottom;

        [System.Serializable]
        public class Tips
        {
            public GameObject Panel;
            public Text Name;
            public Text Info;
            public Transform Fields;
        }

        public Image Preview;
        public PanelEffect_2 PanelEffect;
        public GameObject Mask;
        public GameObject Node;
    }
}
