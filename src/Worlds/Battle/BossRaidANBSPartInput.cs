/*
 * Input side of the boss raid skill part, holding a world reference cleared on Dispose. Its
 * listener hooks and per-frame update are empty, so enabling or updating it changes nothing.
 */
#undef TEST_LOG
using EVLARO.Core;
using EVLARO.Play;

namespace Worlds.Battle
{
    public class BossRaidANBSPartInput : IPartInput
    {
        /// <summary>
        /// Set by the constructor and cleared to null by Dispose.
        /// </summary>
        BattleWorld _world;
        public BossRaidANBSPartInput(BattleWorld world)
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

        #region Listener
        private void addListener()
        {

        }

        private void removeListener()
        {

        }
        #endregion

        #region Update
        public void LogicUpdate()
        {

        }
        #endregion
    }
}
