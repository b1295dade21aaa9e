/*
 * Plays the named Spine animation once on the child SkeletonGraphic, bumps the shared AnimaCount
 * and succeeds after the animation's length has elapsed.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using UnityEngine;
using Spine.Unity;
[TaskCategory("Worlds.Battle/Common")]
public class MyPlayAnima : Action
{
    public string AnimaName;
    public SharedInt AnimaCount;
    public SkeletonGraphic Graphic;
    float startTime;
    float waitDuration;
    public override void OnStart()
    {
        //任务第一帧执行方法

        Graphic = transform.GetComponentInChildren<SkeletonGraphic>();
        TrackEntry te = Graphic.AnimationState.SetAnimation(0, AnimaName, false);
        te.MixBlend = MixBlend.First;
        // The duration is read from the skeleton data so the task waits one play-through; e.g. a
        // 2.5 s clip succeeds on the first update after startTime + 2.5.
        waitDuration = Graphic.skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation(AnimaName).Duration;
        Debug.Log("duration:"+ waitDuration);
        startTime = Time.time;
        // This runs on every start, so the count grows by one per play of this task.
        AnimaCount.Value += 1;
    }

    public override TaskStatus OnUpdate()
    {
        if (startTime + waitDuration < Time.time)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}
