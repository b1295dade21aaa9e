/*
 * Output half of the Spine animation part, kept in step with the input half by SpineAnimPart; it
 * stores the world until Dispose and its hooks do nothing yet.
 */
using EVLARO.Core;
using EVLARO.Play;
using Spine.Unity;
using UnityEngine;

namespace Worlds.Battle
{
    public class SpineAnimPartOutput: IPartOutput
    {
        BattleWorld       _world;
        Transform         _terrain;
        
        public SpineAnimPartOutput(BattleWorld world)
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
