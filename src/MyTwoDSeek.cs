/*
 * Moves this object toward the shared target in local coordinates at 100 units per second,
 * succeeding once the squared world-space distance drops below 0.1.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
[TaskCategory("Worlds.Battle/Common")]
public class MyTwoDSeek : Action
{
    public SharedTransform target;
    //任务更新方法
    public override TaskStatus OnUpdate()
    {
        // Passing through Vector2 sets the local z to 0.
        transform.localPosition=Vector2.MoveTowards(transform.localPosition, target.Value.localPosition, 100*Time.deltaTime);
        if ((target.Value.position - transform.position).sqrMagnitude < 0.1)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}
