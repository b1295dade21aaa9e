/*
 * Broadcasts Trigger_OpenHideRoad_NoSoldier with roadId through the current battle world's
 * messenger once at start, then reports Success on every update.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Worlds.Battle;
[TaskCategory("Worlds.Battle/Common")]
public class OpenAWay : Action
{
    public int roadId;
    void OpenTheWay()
    {
        var world = EVLARO.Play.WorldBase.Current as BattleWorld;
        world.Messenger.Broadcast(BattleWorldMsgID.Trigger_OpenHideRoad_NoSoldier, roadId);
    }
    public override void OnStart()
    {
        OpenTheWay();
        Debug.Log("OpenTheWay执行");
    }
    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Success;
    }
}
