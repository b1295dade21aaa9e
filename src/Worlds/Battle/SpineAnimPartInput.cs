/*
 * Input half of the Spine animation part; its lifecycle methods are empty hooks that SpineAnimPart
 * calls in step with the output half.
 */
using EVLARO.Play;
using Spine.Unity;
using UnityEngine;

namespace Worlds.Battle
{
    public class SpineAnimPartInput: IPartInput
    {
        BattleWorld _world;
        
        public SpineAnimPartInput(BattleWorld world)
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
