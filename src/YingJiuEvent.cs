/*
 * PlayAnimaBase task that runs the base start only while shared TriggerType is still false, then
 * sets TriggerType so later starts skip it. It succeeds after a Spine event named "YingJiu" and
 * clears its flag on success.
 */
using Spine;


using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class YingJiuEvent : PlayAnimaBase
{
    public SharedBool TriggerType;
    private bool IsComplete;
    public override void OnStart()
    {
        // When TriggerType is already true the base start is skipped, and the task just waits for
        // a YingJiu event.
        if (!TriggerType.Value)
        {
            base.OnStart();
            TriggerType.Value = true;
        }
    }
    public override void Play_Event(TrackEntry trackEntry, Spine.Event e)
    {
        if(e.Data.Name == "YingJiu")
        {
            IsComplete = true;
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (IsComplete)
        {
            IsComplete = false;
            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Running;
        }
    }

}
