/*
 * Moves this object to the world position of the shared TargetPos transform once, when the task
 * starts.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Worlds.Battle/Common")]
public class SetPos : Action
{
    public SharedTransform TargetPos;
    public override void OnStart()
    {
        transform.position = TargetPos.Value.position;
    }
}
