/*
 * Input handler for the story part. It holds the world reference and does nothing on enable,
 * disable or update; Dispose only drops the world.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;

namespace Worlds.Battle
{
    public class StoryModePartInput : IPartInput
    {
        BattleWorld _world;

        public StoryModePartInput(BattleWorld world)
        {
            _world = world;
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }

        void addListener()
        {
        }

        void removeListener()
        {
        }

        public void LogicUpdate()
        {
        }
    }
}
