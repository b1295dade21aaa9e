/*
 * Behavior Designer action that returns Success once the battle world's SoldierBuilderManager
 * reports a CurrentTurn greater than RoadId. Any exception during the check, such as when no
 * BattleWorld is current, is treated as still Running.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using EVLARO.Play;
using System;
using Worlds.Battle;

    /// <summary>
    /// TD开始
    /// </summary>
    public class TDStart : BehaviorDesigner.Runtime.Tasks.Action
    {
    private BattleWorld world;
    public int RoadId;

    public override void OnStart()
    {
        world = WorldBase.Current as BattleWorld;        
    }

    public override TaskStatus OnUpdate()
    {
        try
        {
            // Example: with RoadId 2, the task succeeds at turn 3.
            if(world.Part<SoldierBuilderManager>().CurrentTurn > RoadId)
            {
                return TaskStatus.Success;
            }

            else
                return TaskStatus.Running;

        }
        catch (Exception)
        {

            return TaskStatus.Running;
        }
    }

}
