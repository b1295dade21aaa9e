using Spine;
using UnityEngine;

namespace EVLARO.Core
{
    public static class SpineHelper
    {
        /// <summary>
        /// The bone's position in skeleton space; Vector3.zero when there is no such bone.
        /// </summary>
        public static Vector3 GetBonePoint(this Skeleton skeleton, string boneName)
        {
            bool have = false;
            return GetBonePoint(skeleton, boneName, ref have);
        }

        /// <summary>
        /// As above; have tells whether the bone exists.
        /// </summary>
        public static Vector3 GetBonePoint(this Skeleton skeleton, string boneName, ref bool have)
        {
            Bone bone = skeleton == null || string.IsNullOrEmpty(boneName) ? null : skeleton.FindBone(boneName);
            have = bone != null;
            return have ? new Vector3(bone.WorldX, bone.WorldY, 0f) : Vector3.zero;
        }
    }
}
