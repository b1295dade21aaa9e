// Stand-in for Unity: UnityEngine.RectTransformUtility (screen points mapped through the camera onto the rect's plane).
using UnityEngine.UI;

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// The screen point in rect's local space (pivot at the origin). A null camera means an
        /// overlay canvas, where screen points are world points; an orthographic camera maps the
        /// point straight onto the rect's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var local = rect.InverseTransformPoint(UIUtil.ScreenToWorld(screenPoint, cam));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
