/*
 * Story trigger that plays its own children as a story sequence when GameReadyComplete is
 * broadcast.
 */
using UnityEngine;
using EVLARO.Play;
using EVLARO.Core;

namespace Worlds.Battle
{
    public class StoryModeStart_GameReady : MonoBehaviour, IStoryModeStart
    {
        BattleWorld _world;

        public void Init(BattleWorld world)
        {
            _world = world;

            _world.Messenger.Add(BattleWorldMsgID.GameReadyComplete, onGameReadyComplete);
        }

        /// <summary>
        /// The null check covers objects whose Init never ran, as happens when the scene is not a
        /// guide.
        /// </summary>
        void OnDestroy()
        {
            _world?.Messenger.Remove(BattleWorldMsgID.GameReadyComplete, onGameReadyComplete);
        }

        private void onGameReadyComplete(object obj)
        {
            _world.Part<StoryModePart>().PlayStroyMode(transform);
        }
    }
}
