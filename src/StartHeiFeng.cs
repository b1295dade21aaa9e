/*
 * Action that waits for the battle world to have a Terrain. On the next tick it returns Success if
 * StoryModePart.IsGuide was true when the terrain was found, and Failure otherwise.
 */
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Worlds.Battle;
using EVLARO.Play;

public class StartHeiFeng : Action
{
    BattleWorld _world;
    /// <summary>
    /// Neither flag is reset in OnStart, so after the first decision a restarted task returns the
    /// same result at once.
    /// </summary>
    bool StartTest;
    bool IsCanGuide;
    public override void OnStart()
    {
        _world = WorldBase.Current as BattleWorld;
    }

    public override TaskStatus OnUpdate()
    {
        if (StartTest)
        {
            if (IsCanGuide)
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }
        else
        {
            // 只有监听到battle场景开始加载的时候再丢出去
            if (_world.Terrain != null)
            {
                StartTest = true;
                // IsGuide is read only once; later changes do not alter the result.
                if (_world.Part<Worlds.Battle.StoryModePart>().IsGuide)
                {
                    this.IsCanGuide = true;
                }
            }
        }
        return TaskStatus.Running;
    }
}
