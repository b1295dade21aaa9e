// Stand-in for Spine (spine-unity): SkeletonDataAsset, the asset holding a skeleton's data. The
// skeleton files are art, which is missing here, so every asset gives a placeholder SkeletonData
// (named after the asset) that answers any animation, bone or slot name.
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>A skeleton's data and its mix settings, loaded once and shared by the components showing it.</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        public float scale = 0.01f;
        public float defaultMix;

        private SkeletonData _skeletonData;
        private AnimationStateData _stateData;

        /// <summary>The skeleton data, made on first use.</summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (_skeletonData == null)
            {
                _skeletonData = SkeletonData.CreatePlaceholder(name);
            }
            return _skeletonData;
        }

        /// <summary>The mix settings of the skeleton data, made on first use with defaultMix.</summary>
        public AnimationStateData GetAnimationStateData()
        {
            if (_stateData == null)
            {
                _stateData = new AnimationStateData(GetSkeletonData(false)) { DefaultMix = defaultMix };
            }
            return _stateData;
        }
    }
}
