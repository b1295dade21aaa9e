/*
 * Behavior tree action that waits for the assigned SkeletonGraphic's animation state to raise
 * Complete, then succeeds; it starts no animation itself.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Spine;
using Spine.Unity;
public class AnimState : Action
{
    public SkeletonGraphic Animation;
    private bool IsComplete;
    public override void OnStart()
    {
        // Reset on each start, so a completion from an earlier run does not end this one at once.
        IsComplete = false;
        Animation.AnimationState.Complete += Play_Event;
    }
    /// <summary>
    /// Complete fires for any track entry that reaches its end, including each pass of a loop.
    /// </summary>
    public void Play_Event(TrackEntry trackEntry)
    {
        IsComplete = true;
    }

    public override TaskStatus OnUpdate()
    {
        if (IsComplete)
        {
            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Running;
        }
    }
}
