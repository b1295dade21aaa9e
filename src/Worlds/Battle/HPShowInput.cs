/*
 * Input half of the HP display part. It keeps a reference to the battle world but registers no
 * listeners and does no per-frame work, so its only effect is clearing that reference on Dispose.
 */
using EVLARO;
using EVLARO.Play;
using UnityEngine;
namespace Worlds.Battle
{
    public class HPShowInput : IPartInput
    {
        private BattleWorld _world;
        public HPShowInput(BattleWorld world)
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
