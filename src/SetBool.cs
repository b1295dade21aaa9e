/*
 * Writes the configured value into a shared bool when the task starts.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class SetBool : Action
{
    public SharedBool beSetBool;
    public bool SetValue;
    public override void OnStart()
    {
        beSetBool.Value = SetValue;
    }
}
