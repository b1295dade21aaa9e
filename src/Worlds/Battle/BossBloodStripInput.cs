/*
 * Input side of the boss health strip part. It keeps a world reference that Dispose clears, and it
 * wires OnEnable and OnDisable to listener hooks that register nothing, so its per-frame update
 * does no work.
 */
#undef TEST_LOG
using UnityEngine;
using UnityEngine.UI;
using EVLARO.Core;
using EVLARO.Play;
using Worlds.Battle.Soldier;

namespace Worlds.Battle
{
    public class BossBloodStripInput : IPartInput
    {
        BattleWorld _world;
        public BossBloodStripInput(BattleWorld world)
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
