/*
 * Story step that plays a Spine animation and holds the story sequence until the animation raises
 * an event named "BattleWorldMsgID". It then broadcasts StoryModeCreateHero with the
 * SkeletonGraphic and lets the sequence continue.
 */
using EVLARO.Play;
using EVLARO.Core;
using Spine.Unity;
using Spine;
using UnityEngine;

namespace Worlds.Battle
{
    public class StoryModeHeroUnlockComp : MonoBehaviour, IStoryModeItem
    {
        public bool OnDisableHide = false;
        public SkeletonGraphic SpineAnim;
        public string AnimName;
        BattleWorld _world;
        bool _moveNext = true;
        public object Current { get { return null; } }

        /// <summary>
        /// Stays true until that Spine event arrives, so the step does not count as finished before
        /// then.
        /// </summary>
        public bool MoveNext()
        {
            return _moveNext;
        }

        public void Reset()
        {

        }

        void OnEnable()
        {
            _world = WorldBase.Current as BattleWorld;
            _world.Part<Hero>();

            SpineAnim.gameObject.SetActive(true);
            SpineAnim.AnimationState.Event += onBuildingEvent;
            SpineAnim.AnimationState.SetAnimation(0, AnimName, false);
        }

        void OnDisable()
        {
            // The animation object stays visible after the step unless OnDisableHide is set.
            SpineAnim.gameObject.SetActive(!OnDisableHide);
        }

        private void onBuildingEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.ToString() == "BattleWorldMsgID")
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.StoryModeCreateHero, SpineAnim);

                trackEntry.Event -= onBuildingEvent;

                _moveNext = false;
            }
        }
    }
}
