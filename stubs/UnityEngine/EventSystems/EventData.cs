// Stand-in for Unity: UnityEngine.EventSystems.BaseEventData, PointerEventData and RaycastResult.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            _eventSystem = eventSystem;
        }

        public bool used { get; private set; }
        public void Use() { used = true; }
        public void Reset() { used = false; }
    }

    /// <summary>One pointer's state; mouse buttons have pointerId -1 (left), -2 (right), -3 (middle).</summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            pointerId = -1;
        }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public bool eligibleForClick { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
    }

    /// <summary>One hit of a raycast; index 0 of RaycastAll's list is the topmost.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
        public int index;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
        /// <summary>
        /// Here this tests only gameObject; Unity's isValid also requires a raycaster module, which
        /// this struct does not carry.
        /// </summary>
        public bool isValid { get { return gameObject != null; } }
    }
}
