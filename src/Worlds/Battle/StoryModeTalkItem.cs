/*
 * Enumerator for one talk line that keeps running for the line's configured Time after Show. Show
 * and Hide broadcast the item so StoryModePartOutput can show or hide the bubble.
 */
using System.Collections;
using EVLARO.Play;
using EVLARO.Core;
using Spine.Unity;
using Spine;
using UnityEngine;

namespace Worlds.Battle
{
    public class StoryModeTalkItem : IEnumerator
    {
        float _startTime;

        public GlobalStoryModeTalkConfig Talk;

        public Vector3 Position;
        public object Current { get { return null; } }

        public bool MoveNext()
        {
            // Shown at Time.time 5 with Time 3, this returns true until Time.time reaches 8. Show
            // must run first, because _startTime is set only there.
            return _startTime + Talk.Time > Time.time;
        }

        public void Reset()
        {

        }
        private StoryModeTalkItem()
        {

        }

        public StoryModeTalkItem(GlobalStoryModeTalkConfig talk)
        {
            Talk = talk;
        }

        public void Show(BattleWorld world)
        {
            _startTime = Time.time;
            world.Messenger.Broadcast(BattleWorldMsgID.StoryMode_ShowTalk, this);
        }
        public void Hide(BattleWorld world)
        {
            world.Messenger.Broadcast(BattleWorldMsgID.StoryMode_HideTalk, this);
        }
    }
}
