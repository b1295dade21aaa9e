/*
 * Image that forwards clicks to the SpineAnimator held by the SpineAnimBound on the same object,
 * fetched in Start; the raycast check accepts every point in its rect, so transparent pixels never
 * block a hit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;
using Spine;
using Worlds.Battle;

namespace EVLARO.Core.SpineAnimationCtrl
{
    public class SpineAnimBoundImage : Image, IPointerClickHandler
    {
        private PolygonCollider2D polygon;

        SpineAnimBound SpineAnimBound;
        SpineAnimator spineAnimator => SpineAnimBound.spineAnimator;

        private void Start()
        {
            SpineAnimBound = GetComponent<SpineAnimBound>();
        }

        public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return true; // 确保点击事件总是发生
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            spineAnimator.OnClick(eventData);
        }

    }
}
