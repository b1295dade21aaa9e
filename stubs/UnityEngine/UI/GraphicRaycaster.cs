// Stand-in for Unity: UnityEngine.UI.GraphicRaycaster; while disabled, its canvas's graphics take no raycasts.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
