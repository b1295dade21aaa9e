/*
 * Moves this object toward a waypoint from patrolPath and succeeds on arrival. Each start takes
 * the next waypoint, wrapping at the end of the list, and sets facing from ToLeft.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Worlds.Battle/Common")]
public class MyPatrol : Action
{
    public SharedTransform target;
    public float arriveDistance = 0.1f;
    /// <summary>
    /// This index persists across runs of the task, so repeated starts walk the path in order; with
    /// three points the targets go 0, 1, 2, 0.
    /// </summary>
    private int targetId;
    public float myspeed;
    public List<Transform> patrolPath;
    float sqrArriveDistance;
    public bool ToLeft;
    public override void OnStart()
    {
        // Distances are compared squared to avoid a square root; the default 0.1 becomes 0.01.
        sqrArriveDistance = arriveDistance * arriveDistance;
        SelectTarget();
    }

    void SelectTarget()
    {
        if (ToLeft)
        {
            transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        }
        else 
        {
            transform.localEulerAngles =Vector3.zero;
        }
        
        target = patrolPath[targetId];

        targetId++;

        if(targetId >= patrolPath.Count)
        {
            targetId = 0;
        }
    }
    
    //任务更新方法
    public override TaskStatus OnUpdate()
    {
        if (target.Value == null)
        {
            return TaskStatus.Failure;
        }

        transform.position = Vector3.MoveTowards(transform.position, target.Value.position, myspeed * Time.deltaTime);

        if ((target.Value.position - transform.position).sqrMagnitude < sqrArriveDistance)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}
