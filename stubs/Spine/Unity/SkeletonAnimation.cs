// Stand-in for Spine (spine-unity): SkeletonAnimation, a scene component that animates a skeleton.
// It keeps the skeleton and its AnimationState and advances them each frame; nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>Shows a skeleton in the scene and plays its animations.</summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        [SerializeField] protected string _animationName;
        public bool loop;
        public float timeScale = 1f;
        public bool unscaledTime;

        private Skeleton _skeleton;
        private AnimationState _state;

        /// <summary>The skeleton, made from skeletonDataAsset on first use; null without an asset.</summary>
        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return _skeleton;
            }
        }

        /// <summary>The animation state, made from skeletonDataAsset on first use; null without an asset.</summary>
        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return _state;
            }
        }

        protected virtual void Awake()
        {
            Initialize(false);
        }

        /// <summary>Makes the skeleton and a new AnimationState (handlers on the old one are dropped) and plays the animation named.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (_skeleton != null && !overwrite)
            {
                return;
            }
            SpinePlayer.Create(skeletonDataAsset, _animationName, loop, out _skeleton, out _state);
        }

        public virtual void Update()
        {
            Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        /// <summary>Advances the animation state by deltaTime times timeScale and updates the bones.</summary>
        public virtual void Update(float deltaTime)
        {
            SpinePlayer.Step(_skeleton, _state, deltaTime * timeScale);
        }
    }
}
