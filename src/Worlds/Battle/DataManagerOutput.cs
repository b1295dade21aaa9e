/*
 * Output sub-part that DataManager creates and drives; it only holds the battle world, its
 * listener and update hooks are empty, and Dispose drops the world reference.
 */
using EVLARO.Core;
using EVLARO.Play;

namespace Worlds.Battle
{
    public class DataManagerOutput : IPartOutput
    {
        private BattleWorld _world;

        public DataManagerOutput(BattleWorld world)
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

        private void addListener()
        {
        }

        private void removeListener()
        {
        }

        public void LogicUpdate()
        {
        }
    }
}
