/*
 * Action that on start overwrites shared StateTou with SetState and SuWuLook with SetLook, the
 * values that SWAnima and SuWuGoOut read.
 */
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Spine;
using Spine.Unity;

public class RestValue : Action
{
    public SharedInt StateTou;
    public SharedBool SuWuLook;
    public int SetState;
    public bool SetLook;

    public override void OnStart()
    {
        StateTou.Value = SetState;
        SuWuLook.Value = SetLook;
    }
}
