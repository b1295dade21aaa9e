/*
 * PlayAnimaBase task that activates taji_1 or taji_2 when a Spine event named "TaJi_1" or "TaJi_2"
 * arrives. It never deactivates them, and it leaves timing to the base class.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Spine;
using Spine.Unity;
using EVLARO.Core;

public class WanMaOpen : PlayAnimaBase
{
    public GameObject taji_1;
    public GameObject taji_2;
    public override void Play_Event(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "TaJi_1")
        {
            taji_1.SetActive(true);
        }
        if (e.Data.Name == "TaJi_2")
        {
            taji_2.SetActive(true);
        }
    }
}
