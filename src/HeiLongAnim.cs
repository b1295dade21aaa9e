/*
 * PlayAnimaBase task that succeeds on the tick after a Spine event named "Heilong" arrives. It
 * clears the flag on success, so a restart waits for a new event.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Spine;
using Spine.Unity;
public class HeiLongAnim : PlayAnimaBase
{
    private bool IsComplete;

    public override void Play_Event(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "Heilong")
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
