/*
 * Action that waits until the soldier build config at the builder's current SoldierCreateIdx has a
 * TurnID of at least RoadId, then succeeds. Any exception from the lookup keeps it Running.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Worlds.Battle;
using EVLARO.Play;

public class TDEnd : Action
{
    BattleWorld world;
    public int RoadId;

    public override void OnStart()
    {
        world = WorldBase.Current as BattleWorld;
    }

    public override TaskStatus OnUpdate()
    {
        try
        {
            // Example: RoadId 3 succeeds once the current config has TurnID 3 or 4; TurnID 2 keeps
            // waiting.
            if (world.Part<SoldierBuilderManager>().SoldierBuildConfigs[world.Part<SoldierBuilderManager>().SoldierCreateIdx].TurnID >= RoadId)
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Running;
            }
        }
        catch (System.Exception)
        {
            return TaskStatus.Running;
        }
    }
}
