/*
 * Sizes and places a UI hit area over a Spine SkeletonGraphic. Init stores the animator, then ties
 * a bounding-box follower to the slot named by boundSlot and a bone follower to boneName. If no
 * bound follower results, the object is switched off. When the follower attaches a collider, Match
 * copies the polygon's bounds into this RectTransform, so the SpineAnimBoundImage on the same
 * object covers that shape for clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;
using Spine;
using Worlds.Battle;

namespace EVLARO.Core.SpineAnimationCtrl
{
    public class SpineAnimBound : MonoBehaviour
    {
        /// <summary>
        /// Set only when the bound slot exists in the skeleton.
        /// </summary>
        public bool HaveBound;
        [SerializeField]
        private BoundingBoxFollowerGraphic boundFollower;
        [SerializeField]
        private BoneFollowerGraphic boneFollower;
        public SpineAnimBoundImage Image;
        private PolygonCollider2D polygon;
        public SpineAnimator spineAnimator { get; set; }
        public string boundSlot = "Bound";
        public string boneName = "root";

        public void Init(SpineAnimator sa)
        {
            spineAnimator = sa;
            InitBoundFollower();
            InitBoneFollower();
            // Null here when the slot was missing and none was assigned in the Inspector.
            if(boundFollower == null)
            {
                gameObject.SetActive(false);
            }
        }

        private void InitBoundFollower()
        {
            if (spineAnimator.Graphic.Skeleton.FindSlot(boundSlot) == null)
            {
                Debug.LogWarning("[SpineAnim]Slot not found: " + boundSlot + ", OriginSoldierType:" + spineAnimator.OriginSoldierType);
                return;
            }
            HaveBound = true;
            boundFollower = gameObject.GetComponent<BoundingBoxFollowerGraphic>();
            boundFollower.slotName = boundSlot;
            boundFollower.skeletonGraphic = spineAnimator.Graphic;
            boundFollower.Initialize(rebuild: true);
            polygon = GetComponent<PolygonCollider2D>();
            // Match is registered as the follower's attach callback, so the rect is resized from
            // the new collider.
            boundFollower.OnColliderAttach = Match;
        }

        private void InitBoneFollower()
        {
            // For the root bone no following is needed, so the BoneFollowerGraphic on this object
            // is removed.
            if (boneName == "root")
            {
                boneFollower = gameObject.GetComponent<BoneFollowerGraphic>();
                Destroy(boneFollower);
                return;
            }

            if (spineAnimator.Graphic.Skeleton.FindBone(boneName) == null)
            {
                Debug.LogWarning("[SpineAnimBound]Bone not found: " + boneName + ", OriginSoldierType:" + spineAnimator.OriginSoldierType);
                return;
            }
            boneFollower = gameObject.GetComponent<BoneFollowerGraphic>();
            boneFollower.SkeletonGraphic = spineAnimator.Graphic;
            boneFollower.boneName = boneName;
        }

        public void Match()
        {
            if (boundFollower == null || polygon == null)
            {
                Debug.Log($"Match, boundFollower:{boundFollower}, polygon:{polygon}");
                return;
            }

            var sz = polygon.bounds.size;
            // Widths of 10 or less are ignored and the previous size is kept; a 4-wide box changes
            // nothing.
            if (sz.x <= 10)
            {
                return;
            }
            TransformHelper.AsRT(transform).sizeDelta = sz;

            // Raising the object by half the height, e.g. y = 100 for a 200-high box, keeps its
            // lower edge at the parent's origin when the pivot is centred.
            transform.localPosition = new Vector2(0, sz.y / 2);

        }




    }
}
