// Stand-in for Spine (spine-unity): SkeletonGraphic, a UI graphic that shows and animates a skeleton.
// It keeps the skeleton and its AnimationState and advances them each frame; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>Shows a skeleton in a UI canvas and plays its animations.</summary>
    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;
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

        public SkeletonData SkeletonData => Skeleton?.Data;

        /// <summary>The animation state, made from skeletonDataAsset on first use; null without an asset.</summary>
        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return _state;
            }
        }

        public bool IsValid => _skeleton != null;

        protected override void Awake()
        {
            base.Awake();
            Initialize(false);
        }

        /// <summary>Makes the skeleton and a new AnimationState (handlers on the old one are dropped) and plays startingAnimation.</summary>
        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite)
            {
                return;
            }
            SpinePlayer.Create(skeletonDataAsset, startingAnimation, startingLoop, out _skeleton, out _state);
        }

        public virtual void Update()
        {
            if (freeze)
            {
                return;
            }
            Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        /// <summary>Advances the animation state by deltaTime times timeScale and updates the bones.</summary>
        public virtual void Update(float deltaTime)
        {
            SpinePlayer.Step(_skeleton, _state, deltaTime * timeScale);
        }
    }

    /// <summary>The skeleton and animation state handling shared by the skeleton components.</summary>
    internal static class SpinePlayer
    {
        internal static void Create(SkeletonDataAsset asset, string startingAnimation, bool loop, out Skeleton skeleton, out AnimationState state)
        {
            skeleton = null;
            state = null;
            SkeletonData data = asset == null ? null : asset.GetSkeletonData(false);
            if (data == null)
            {
                return;
            }
            skeleton = new Skeleton(data);
            state = new AnimationState(asset.GetAnimationStateData());
            if (!string.IsNullOrEmpty(startingAnimation))
            {
                Animation animation = data.FindAnimation(startingAnimation);
                if (animation != null)
                {
                    state.SetAnimation(0, animation, loop);
                }
            }
        }

        internal static void Step(Skeleton skeleton, AnimationState state, float delta)
        {
            if (skeleton == null || state == null)
            {
                return;
            }
            state.Update(delta);
            skeleton.UpdateWorldTransform();
        }
    }
}
