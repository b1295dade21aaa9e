/*
 * At start, copies the current battle world's soldier builder CurrentTurn into the shared RoadId,
 * so later tasks can compare turns against it.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Worlds.Battle;
[TaskCategory("Worlds.Battle/Common")]
public class SaveTurn : Action
{
    public SharedInt RoadId;
    BattleWorld world;
    
    public override void OnStart()
    {
        world = EVLARO.Play.WorldBase.Current as BattleWorld;
        RoadId.Value = world.Part<SoldierBuilderManager>().CurrentTurn;
    }
}
