/*
 * Waits at least WaitTime seconds, then succeeds on the first frame on which the shared IsEnd flag
 * is false.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class WaitOrEnd : Action
{
    public SharedBool IsEnd;
    public float WaitTime;
    float startTime;
    public override void OnStart()
    {
        startTime = Time.time;
    }
    public override TaskStatus OnUpdate()
    {
        // While IsEnd is true, the task keeps running past WaitTime until the flag is cleared.
        if (startTime + WaitTime < Time.time && IsEnd.Value == false)
        {
            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Running;
        }
    }
}
