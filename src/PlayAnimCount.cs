/*
 * Behavior-tree action that lets the task pass a limited number of times. Each OnStart counts one
 * run, and OnUpdate reports the result on its first tick.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;
using Event = Spine.Event;

public class PlayAnimCount : Action
{
    public SharedInt PlayCount;
    private int CurCount;
    bool IsEnd; bool IsNext;
    public override void OnStart()
    {
        IsNext = false;
        // The comparison uses the count from before this run, so with PlayCount 2 the first and
        // second runs succeed and the third and later runs fail.
        if (CurCount < PlayCount.Value)
        {
            IsEnd = false;
        }
        else
        {
            IsEnd = true;
        }
        CurCount++;
        IsNext = true;
    }
    public override TaskStatus OnUpdate()
    {
        if (IsNext)
        {
            IsNext = false;
            if (IsEnd)
            {
                return TaskStatus.Failure;
            }
            else
            {
                return TaskStatus.Success;
            }
        }
        return TaskStatus.Running;
    }
}
