/*
 * Story step that plays a character's talk. Awake collects the configured lines for TalkId in the
 * current language. OnEnable shows the black border and plays Anim01, and the Spine event named
 * Talk starts the lines one by one. Each line is placed at a named bone, broadcast for display,
 * optionally animated, held for its configured time and then hidden. MoveNext stays true until the
 * last line is hidden, which holds the story sequence until then.
 */
using System.Collections;
using System.Collections.Generic;
using EVLARO.Play;
using EVLARO.Core;
using Spine.Unity;
using Spine;
using UnityEngine;

namespace Worlds.Battle
{
    public class StoryModeTalkComp : MonoBehaviour, IStoryModeItem
    {
        public bool OnDisableHide = true;
        List<StoryModeTalkItem> Talks= new List<StoryModeTalkItem>();
        public SkeletonGraphic SpineAnim;
        public int TalkId;

        BattleWorld _world;

        bool _moveNext = true;
        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return _moveNext;
        }

        public void Reset()
        {

        }
        void Awake()
        {
            // Awake caches the world, so the object must first be activated while a BattleWorld is
            // current.
            _world = WorldBase.Current as BattleWorld;
            var talkconfs = GlobalConfig.StoryModeTalkConfigs;
            int lag = Worlds.GameMap.GameRecordDatas.RecordDatas.LanguageIndex;
            foreach (var conf in talkconfs)
            {
                // Lines keep the order they have in the config list.
                if (conf.TalkId == TalkId && conf.LanguageId == lag)
                {
                    Talks.Add(new StoryModeTalkItem(conf));
                }
            }
        }

        void OnEnable()
        {
            _world.Part<StoryModePart>().Comps.BlackBorderAnim.Show();
            SpineAnim.gameObject.SetActive(true);
            SpineAnim.AnimationState.Event += onBuildingEvent;
            SpineAnim.AnimationState.SetAnimation(0,"Anim01",false);
        }

        void OnDisable()
        {
            _world.Part<StoryModePart>().Comps.BlackBorderAnim.Hide();
            SpineAnim.gameObject.SetActive(!OnDisableHide);
            SpineAnim.AnimationState.Event -= onBuildingEvent;
        }
        private void onBuildingEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.ToString() == "Talk")
            {
                onTalk();

                SpineAnim.AnimationState.Event -= onBuildingEvent;
            }
        }
        private void onTalk()
        {
            CoroutineHelper.Start(showTalk());
        }
        IEnumerator showTalk()
        {
            foreach (var talk in Talks)
            {
                // The bubble is placed at the bone point for the line's Point name, offset by the
                // animation's transform position.
                talk.Position = SpineAnim.Skeleton.GetBonePoint(talk.Talk.Point) + SpineAnim.transform.position;

                talk.Show(_world);

                playTalkAnim(talk);

                // Yielding the item waits until its display time has run out.
                yield return talk;

                talk.Hide(_world);
            }
            // Set only after the last line, which releases the story sequence.
            _moveNext = false;
        }
        void playTalkAnim(StoryModeTalkItem talk)
        {
            // A line with no animation name keeps the current animation playing.
            if (string.IsNullOrEmpty(talk.Talk.AnimName))
            {
                return;
            }
            SpineAnim.AnimationState.SetAnimation(0, talk.Talk.AnimName, false);
        }
    }
}
