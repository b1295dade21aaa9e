/*
 * Action that checks shared TriggerType each tick: Success while it is true, Failure otherwise,
 * never Running.
 */
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class EatBool : Action
{
    public SharedBool TriggerType;
    public override TaskStatus OnUpdate()
    {
        if (TriggerType.Value)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Failure;
    }
}
