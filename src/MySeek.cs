/*
 * Turns toward the shared target and moves there at myspeed units per second. It succeeds within
 * arriveDistance and fails when no target is set.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Worlds.Battle/Common")]
public class MySeek : Action
{
    public SharedTransform target;
    public float arriveDistance = 0.1f;
    public float myspeed;
    float sqrArriveDistance;

    public override void OnStart()
    {       
        sqrArriveDistance = arriveDistance * arriveDistance;
    }

    //任务更新方法
    public override TaskStatus OnUpdate()
    {
        if (target.Value == null)
        {
            return TaskStatus.Failure;
        }
        this.transform.LookAt(target.Value);

        // MoveTowards never overshoots; with myspeed 2 at 60 fps each step is about 0.033 units
        // until the target is reached.
        transform.position = Vector3.MoveTowards(transform.position, target.Value.position, myspeed * Time.deltaTime);
        
        if ((target.Value.position - transform.position).sqrMagnitude < sqrArriveDistance)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}
