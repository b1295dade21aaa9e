/*
 * Story trigger that plays its children when the build turn numbered Turn ends.
 */
using UnityEngine;
using EVLARO.Play;

namespace Worlds.Battle
{
    public class StoryModeStart_TurnEnd : MonoBehaviour, IStoryModeStart
    {
        public int Turn;

        BattleWorld _world;

        public void Init(BattleWorld world)
        {
            _world = world;

            _world.Messenger.Add(BattleWorldMsgID.SoldierBuildTurnEnd, onSoldierBuildTurnEnd);
        }
        void OnDestroy()
        {
            _world?.Messenger.Remove(BattleWorldMsgID.SoldierBuildTurnEnd, onSoldierBuildTurnEnd);
        }
        private void onSoldierBuildTurnEnd(object obj)
        {
            // The payload is the turn number, unboxed as int. Each matching turn end plays the
            // sequence again.
            if ((int)obj == Turn)
            {
                _world.Part<StoryModePart>().PlayStroyMode(transform);
            }
        }
    }
}
