/*
 * Input half of the orbit part: it keeps the battle world reference until Dispose clears it, while
 * its listener hooks and LogicUpdate do nothing.
 */
using EVLARO.Core;
using EVLARO.Play;

namespace Worlds.Battle
{
    public class OrbitPartInput : IPartInput
    {
        private BattleWorld _world;

        public OrbitPartInput(BattleWorld world)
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
