// Stand-in for Spine (spine-unity): BoneFollowerGraphic, which keeps a UI object on a bone of a
// SkeletonGraphic. One skeleton unit is one local unit of the SkeletonGraphic's transform.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>Moves (and optionally turns and flips) this object to follow a bone each frame.</summary>
    public class BoneFollowerGraphic : MonoBehaviour
    {
        public SkeletonGraphic skeletonGraphic;
        public string boneName;
        public bool followBoneRotation = true;
        public bool followSkeletonFlip = true;
        public bool followXYPosition = true;
        public bool followZPosition = true;

        private Bone _bone;

        public SkeletonGraphic SkeletonGraphic
        {
            get { return skeletonGraphic; }
            set
            {
                skeletonGraphic = value;
                _bone = null;
            }
        }

        private void LateUpdate()
        {
            if (skeletonGraphic == null || string.IsNullOrEmpty(boneName))
            {
                return;
            }
            Skeleton skeleton = skeletonGraphic.Skeleton;
            if (skeleton == null)
            {
                return;
            }
            if (_bone == null || _bone.Skeleton != skeleton || _bone.Data.Name != boneName)
            {
                _bone = skeleton.FindBone(boneName);
                if (_bone == null)
                {
                    return;
                }
            }
            Transform skeletonTransform = skeletonGraphic.transform;
            if (followXYPosition)
            {
                Vector3 world = skeletonTransform.TransformPoint(new Vector3(_bone.WorldX, _bone.WorldY, 0f));
                if (!followZPosition)
                {
                    world.z = transform.position.z;
                }
                transform.position = world;
            }
            if (followBoneRotation)
            {
                transform.rotation = skeletonTransform.rotation * Quaternion.Euler(0f, 0f, _bone.WorldRotationX);
            }
            if (followSkeletonFlip)
            {
                Vector3 scale = transform.localScale;
                scale.x = Math.Abs(scale.x) * (skeleton.ScaleX < 0 ? -1 : 1);
                scale.y = Math.Abs(scale.y) * (skeleton.ScaleY < 0 ? -1 : 1);
                transform.localScale = scale;
            }
        }
    }
}
