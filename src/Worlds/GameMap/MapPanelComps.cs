/*
 * Scene references for the map panel; timer is the per-step delay of the unlock reveal, read once
 * by MapOutput.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Worlds.GameMap
{
    public class MapPanelComps : MonoBehaviour
    {

        public Button TestSceneBtn;
        public float timer = 0.5f;
        public Transform MapsNode;
        public GameObject FirstSceneTip;
        public RectTransform MapRect;
    }

}
