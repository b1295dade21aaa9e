/*
 * Story trigger that plays its children when the build turn changes to the number in Turn.
 */
using UnityEngine;
using EVLARO.Play;

namespace Worlds.Battle
{
    public class StoryModeStart_TurnStart : MonoBehaviour, IStoryModeStart
    {
        public int Turn;

        BattleWorld _world;

        public void Init(BattleWorld world)
        {
            _world = world;

            _world.Messenger.Add(BattleWorldMsgID.SoldierBuildTurnChanged, onSoldierBuildTurnChanged);
        }
        void OnDestroy()
        {
            _world?.Messenger.Remove(BattleWorldMsgID.SoldierBuildTurnChanged, onSoldierBuildTurnChanged);
        }
        private void onSoldierBuildTurnChanged(object obj)
        {
            // The payload is the new turn number, unboxed as int. Each matching change plays the
            // sequence again.
            if ((int)obj == Turn)
            {
                _world.Part<StoryModePart>().PlayStroyMode(transform);
            }
        }
    }
}
