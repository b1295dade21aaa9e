/*
 * Plays a Spine animation named by the shared AnimaName on a SkeletonGraphic and can start an
 * audio clip at once or after a delay. The track's Spine events go to an overridable Play_Event
 * hook and to a handler that plays sounds named in "Audio" events. The task succeeds after the
 * animation length plus waitTime, but looping and NotReturn runs stay Running.
 */
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using UnityEngine;

using EVLARO.Core;
using Spine.Unity;

[TaskCategory("Worlds.Battle/Common")]
public class PlayAnimaBase : Action
{
    public SharedString AnimaName;
    public bool IsLoop;
    public SkeletonGraphic Animation;
    public SharedGameObject _ShareAnima;
    protected float waitDuration;
    protected float startTime;
    public float waitTime;
    public bool NotReturn;


    public string audioName;
    public SharedFloat WaitAudioTime;
    /// <summary>
    /// The graphic comes from the Animation field if set, else from the shared object, else from
    /// the first child. Only the assigned field gets its object activated first, and when no
    /// graphic is found nothing plays.
    /// </summary>
    public override void OnStart() 
    {
        //任务第一帧执行方法
        if (Animation == null)
        {
            if (_ShareAnima == null)
            {
                Animation = transform.GetComponentInChildren<SkeletonGraphic>();
                if(Animation == null)
                {
                    return;
                }
                
            }
            else
            {
                Animation = _ShareAnima.Value.GetComponent<SkeletonGraphic>();
            }
            Play(Animation);
            return;
        }

        if (!Animation.gameObject.activeSelf) 
        {
            Animation.gameObject.SetActive(true);
        }
        
        Play(Animation);
    }

    /// <summary>
    /// Empty hook for subclasses; it is attached to each new track entry, so overrides receive
    /// every event of the played animation.
    /// </summary>
    public virtual void Play_Event(TrackEntry trackEntry, global::Spine.Event e)
    {
    }
     
    /// <summary>
    /// Events named "Audio", "Audio1" or "Audio2" carry the clip name in their string value.
    /// </summary>
    private void Play_AudioEvent(TrackEntry trackEntry, global::Spine.Event e)
    {
        if (e.Data.Name == "Audio" || e.Data.Name == "Audio1" || e.Data.Name == "Audio2") {
            MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync(e.String);
        }
    }

    private void Play(SkeletonGraphic sa)
    {
        TrackEntry te = sa.AnimationState.SetAnimation(0, AnimaName.Value, IsLoop);
        te.MixBlend = MixBlend.First;
        // The handlers attach to this TrackEntry rather than the AnimationState, so they only see
        // events from this one play.
        te.Event += Play_Event;
        te.Event += Play_AudioEvent;

        waitDuration = sa.skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation(AnimaName.Value).Duration;
        startTime = Time.time;

       
        
        // A WaitAudioTime above zero delays the clip through a coroutine; e.g. 0.5 plays it half a
        // second after the animation starts.
        if (audioName != null)
        {
            if (WaitAudioTime.Value > 0f)
            {
                StartCoroutine(WaitPlayAudio());
            }
            else 
            {
                MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync(audioName);
            }
            

        }
            
        
    }

    IEnumerator WaitPlayAudio() {
        yield return new WaitForSeconds(WaitAudioTime.Value);
        MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync(audioName);

    }
    

    public override TaskStatus OnUpdate()
    {
        // E.g. a 2 s non-looping animation with waitTime 1 succeeds on the first update after 3 s.
        if ((startTime + waitDuration + waitTime < Time.time) && !IsLoop && !NotReturn)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}
