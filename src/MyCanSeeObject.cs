/*
 * Succeeds on the first target that is closer than viewDistance and within fieldOfViewAngle of
 * this object's forward direction, and writes that target into the shared target. Otherwise it
 * fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using UnityEngine;
using Spine.Unity;

[TaskCategory("Worlds.Battle/Common")]
public class MyCanSeeObject : Conditional
{
    public float fieldOfViewAngle = 90;
    public float viewDistance = 7;
    public Transform[] targets;
    public SharedTransform target;
    //任务更新方法
    public override TaskStatus OnUpdate()
    {
        if (targets != null)
        {
            foreach (var obj in targets)
            {

                float num = (obj.position - transform.position).magnitude;
                // Vector3.Angle gives 0 to 180 degrees from forward, so the limit applies on every
                // side; the default 90 accepts anything in front of the object.
                float ang = Vector3.Angle(transform.forward, obj.position - transform.position);


                if (num < viewDistance && ang < fieldOfViewAngle)
                {
                    target.Value = obj;
                    return TaskStatus.Success;
                }
            }
        
        }
              
        return TaskStatus.Failure;
    }

    
}
