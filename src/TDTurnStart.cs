/*
 * Waits until the soldier builder's current turn goes past the shared RoadId plus RoadAdd, then
 * succeeds.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using UnityEngine;
using Worlds.Battle;
[TaskCategory("Worlds.Battle/Common")]
public class TDTurnStart : Action
{
    BattleWorld world;
    public SharedInt RoadId;
    public int RoadAdd;

    public override void OnStart()
    {
        world = EVLARO.Play.WorldBase.Current as BattleWorld;
       
    }
    public override TaskStatus OnUpdate()
    {
        try
        {
            int CurrentId = world.Part<SoldierBuilderManager>().CurrentTurn;
            // E.g. with RoadId 2 and RoadAdd 1, turns up to 3 keep it running and turn 4 succeeds.
            if (CurrentId > RoadId.Value + RoadAdd)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }
        catch (Exception)
        {
            // Any exception while reading the turn counts as not reached yet, so the task keeps
            // waiting instead of failing.
            return TaskStatus.Running;
        }
    }
}
