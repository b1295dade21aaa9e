/*
 * PlayAnimaBase task that writes CurState into shared StateTou as it starts. Once the base class's
 * timing has run out for a non-looping animation with NotReturn false, it decides its result from
 * SuWuLook.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

using EVLARO.Core;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class SWAnima : PlayAnimaBase
{
    public SharedInt StateTou;
    public SharedBool SuWuLook;
    public int CurState;


    public override void OnStart()
    {
        base.OnStart();
        StateTou.Value = CurState;
    }
    public override TaskStatus OnUpdate()
    {
        if (startTime + waitDuration + waitTime < Time.time && IsLoop == false && NotReturn == false)
        {
            // The first finish with SuWuLook false flips it to true and returns Failure; a finish
            // with it already true returns Success.
            if (SuWuLook.Value == false)
            {
                SuWuLook.Value = true;
                return TaskStatus.Failure;
            }
            else
            {
                return TaskStatus.Success;
            }
        }
        else
        {
            return TaskStatus.Running;
        }
    }

}
