/*
 * Action that either pauses videoPlayer and succeeds on the first tick after time advances
 * (IsStart true), or plays it and succeeds after the clip's length in seconds. The timer uses
 * scaled Time.time, and each Running tick sets playbackSpeed to Time.timeScale so video and timer
 * keep pace.
 */
using UnityEngine;
using UnityEngine.Video;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Spine;
using Spine.Unity;

public class VideoPlayBase : Action
{
    public VideoPlayer videoPlayer;
    public bool IsStart;
    private double waitDuration;
    private float startTime;

    public override void OnStart()
    {
        waitDuration = videoPlayer.length;
        startTime = Time.time;
        if (IsStart)
        {
            videoPlayer.Pause();
            waitDuration = 0f;
        }
        else
        {
            videoPlayer.Play();
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (startTime + waitDuration < Time.time)
        {
            return TaskStatus.Success;
        }
        // At a timeScale of 0.5 the video plays at half speed, matching the slower Time.time.
        videoPlayer.playbackSpeed = Time.timeScale;
        return TaskStatus.Running;
    }
}
