/*
 * PlayAnimaBase task that hides CanPoint when a Spine event named "Event_LangHao" arrives and
 * succeeds on the next tick. The flag is cleared on success, so a restart waits for a new event.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

using EVLARO.Core;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class SuWuAnima : PlayAnimaBase
{
    public GameObject CanPoint;
    bool ToNextAnima;
    public override void Play_Event(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "Event_LangHao")
        {
            ToNextAnima = true;
            CanPoint.SetActive(false);
        }
        
    }

    public override TaskStatus OnUpdate()
    {
        if (ToNextAnima)
        {
            ToNextAnima = false;
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }

}
