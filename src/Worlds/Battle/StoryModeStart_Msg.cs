/*
 * Story trigger that plays its own children when the message set in MsgID is broadcast. The
 * subscription stays, so each such broadcast plays them again.
 */
using UnityEngine;
using EVLARO.Play;
using EVLARO.Core;

namespace Worlds.Battle
{
    public class StoryModeStart_Msg : MonoBehaviour, IStoryModeStart
    {
        public BattleWorldMsgID MsgID;

        BattleWorld _world;

        public void Init(BattleWorld world)
        {
            _world = world;

            _world.Messenger.Add(MsgID, onMsg);
        }
        void OnDestroy()
        {
            _world?.Messenger.Remove(MsgID, onMsg);
        }

        private void onMsg(object obj)
        {
            _world.Part<StoryModePart>().PlayStroyMode(transform);
        }
    }
}
