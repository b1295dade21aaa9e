/*
 * Keeps a reference to the battle world until Dispose clears it; its enable, disable and
 * logic-update calls lead to methods with empty bodies.
 */
using System;
using EVLARO.Core;
using EVLARO.Play;

namespace Worlds.Battle
{
    public class AttackCharPartInput : IPartInput, IDisposable, IEnabled, ILogicUpdate
    {
        private BattleWorld _world;

        public AttackCharPartInput(BattleWorld world)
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
