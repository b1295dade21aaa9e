/*
 * PlayAnimaBase task that drives two skeletons. After waitDuration it switches the base Animation
 * to loop AnimLang2. Any Spine event reaching the handler starts AnimName2 on Animation2 and sets
 * waitTime to that clip's length. The task succeeds once startTime + waitDuration + waitTime has
 * passed.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Spine;
using Spine.Unity;

public class SW_LangRu : PlayAnimaBase
{
    public SkeletonGraphic Animation2;
    public string AnimName2;
    public string AnimLang2;
    private bool StartLang2;

    public override void Play_Event(TrackEntry trackEntry, Spine.Event e)
    {
        // Runs on every event received and restarts AnimName2 each time; MixBlend.Setup makes the
        // entry mix from the setup pose.
        var a2 = Animation2.AnimationState.SetAnimation(0, AnimName2, IsLoop);
        a2.MixBlend = MixBlend.Setup;
        waitTime = Animation2.skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation(AnimName2).Duration;
    }

    public override TaskStatus OnUpdate()
    {
        if(startTime + waitDuration < Time.time && StartLang2 == false)
        {
            StartLang2 = true;
            var a1 = Animation.AnimationState.SetAnimation(0, AnimLang2, true);
            a1.MixBlend = MixBlend.Setup;
        }
        if (startTime + waitDuration + waitTime < Time.time)
        {
            // Cleared so that a restart switches to AnimLang2 again.
            StartLang2 = false;
            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Running;
        }
    }

}
