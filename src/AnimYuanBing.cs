/*
 * PlayAnimaBase task that handles Spine events named "Audio" by passing the event's string to
 * AudioManagerSource.I.PlayAsync and ignores every other event.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using EVLARO.Core;
using UnityEngine.UI;
using Spine;

public class AnimYuanBing : PlayAnimaBase
{

    public override void Play_Event(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "Audio")
        {
            AudioManagerSource.I.PlayAsync(e.String);
        }
    }

}
