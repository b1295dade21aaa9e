/*
 * Plays a scripted conversation tied to a Spine animation. Awake keeps the talk configs whose
 * TalkId and language match this component. A Spine event named "Talk" starts showTalk, which
 * places each talk near a bone, shows it, waits out its duration and hides it. The component is
 * also an IEnumerator whose MoveNext stays true until the whole conversation ends, and each
 * BDTalkItem is an IEnumerator that stays true for its own display time.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using EVLARO.Play;

namespace Worlds.Battle
{
    public class BehaviorDesignerTalkComp : MonoBehaviour, IEnumerator
    {
        public SkeletonGraphic SpineAnim;
        public SkeletonAnimation SpineAnima;
        public int TalkId;
        public bool EndTalk = false;
        public bool StartDH = false;
        [SerializeField]
        private StoryModeTalkUIComp talkCom;
        private BattleWorld _world;
        private List<BDTalkItem> Talks = new List<BDTalkItem>();
        private bool _moveNext = true;

        public object Current => null;

        public bool MoveNext()
        {
            // True until showTalk has gone through every talk, so anything polling this enumerator
            // waits for the whole conversation.
            return _moveNext;
        }

        public void Reset()
        {

        }

        private void Awake()
        {
            _world = WorldBase.Current as BattleWorld;
            var talkLists = GlobalConfig.StoryModeTalkConfigs;
            var localLanguage = GameMap.GameRecordDatas.RecordDatas.LanguageIndex;
            // Runs once in Awake, so TalkId must already be set from serialized data. Matching
            // configs keep their order from StoryModeTalkConfigs.
            foreach (var talk in talkLists)
            {
                if (talk.TalkId == TalkId && talk.LanguageId == localLanguage)
                {
                    Talks.Add(new BDTalkItem(talk));
                }
            }
        }

        private void OnEnable()
        {
            if(SpineAnim!=null)
            {
                SpineAnim.gameObject.SetActive(true);
                // Each enable subscribes and each disable unsubscribes the same handler, so
                // enable/disable cycles do not stack handlers.
                SpineAnim.AnimationState.Event += onBuildingEvent;
            }
            if(SpineAnima != null)
            {
                SpineAnima.gameObject.SetActive(true);
                SpineAnima.AnimationState.Event += onBuildingEvent;
            }
        }

        private void OnDisable()
        {
            if(SpineAnim != null)
            {
                SpineAnim.gameObject.SetActive(false);
                SpineAnim.AnimationState.Event -= onBuildingEvent;
            }
            if (SpineAnima != null)
            {
                SpineAnima.gameObject.SetActive(false);
                SpineAnima.AnimationState.Event -= onBuildingEvent;
            }
        }

        private void onBuildingEvent(TrackEntry trackEntry, Spine.Event e)
        {
            // Each matching event starts its own showTalk coroutine, so two "Talk" events run the
            // conversation twice at the same time.
            if (e.ToString() == "Talk")
            {
                onTalk();
            }
        }

        private void onTalk()
        {
            CoroutineHelper.Start(showTalk());
        }

        private IEnumerator showTalk()
        {
            foreach (var talk in Talks)
            {
                if(SpineAnim != null)
                {
                    // For a SkeletonGraphic, a "Talk" bone point equal to Vector3.zero counts as
                    // missing, and the talk's own Point bone is used instead. Both results are
                    // offset by the object's position.
                    if (EVLARO.Core.SpineHelper.GetBonePoint(SpineAnim.Skeleton,"Talk") == Vector3.zero)
                    {
                        talk.Position = EVLARO.Core.SpineHelper.GetBonePoint(SpineAnim.Skeleton, talk.Talk.Point) + SpineAnim.transform.position;
                    }
                    else
                    {
                        talk.Position = EVLARO.Core.SpineHelper.GetBonePoint(SpineAnim.Skeleton, "Talk") + SpineAnim.transform.position;
                    }
                }
                
                if(SpineAnima != null)
                {
                    // When SpineAnima is also set, its result overwrites the SkeletonGraphic
                    // position.
                    talk.Position = EVLARO.Core.SpineHelper.GetBonePoint(SpineAnima.Skeleton, talk.Talk.Point) + SpineAnima.transform.position;
                }

                // Raises the bubble by 20 units and flattens z, e.g. (100, 50, 3) becomes (100,
                // 70, 0).
                talk.Position = new Vector3(talk.Position.x, talk.Position.y + 20, 0);
                talk.Show(talkCom);
                // Yields the item whose MoveNext stays true for the talk's Time. Time.time freezes
                // when timeScale is 0, so a paused battle holds the current talk on screen.
                yield return talk;
                talk.Hide(talkCom);
            }
            // With no matching talks, the loop is skipped and the conversation ends on the first
            // "Talk" event.
            _moveNext = false;
            EndTalk = true;
        }
    }
    //交谈专用
    public class BDTalkItem : IEnumerator
    {
        public GlobalStoryModeTalkConfig Talk;
        public Vector3 Position;
        private float _startTime;
        public object Current => null;

        public bool MoveNext()
        {
            //如果时间没到，就返回true，在这个期间显示这个
            return _startTime + Talk.Time > Time.time;
        }

        public void Reset()
        {

        }

        /// <summary>
        /// Private, so an item can only be created with a talk config.
        /// </summary>
        private BDTalkItem() { }
        public BDTalkItem(GlobalStoryModeTalkConfig talk)
        {
            Talk = talk;
        }

        public void Show(StoryModeTalkUIComp comp)
        {
            // The start time is taken at display, so the duration counts from when the talk
            // appears.
            _startTime = Time.time;
            comp.ShowTalk(this);
        }
        public void Hide(StoryModeTalkUIComp comp)
        {
            comp.Hide();
        }
    }
}
