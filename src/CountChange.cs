/*
 * Conditional task that adds CValue to shared TouchCount on each start; with CValue -1, 3 becomes
 * 2.
 */
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Spine;
using Spine.Unity;

public class CountChange : Conditional
{
    public SharedInt TouchCount;
    public int CValue;
    public override void OnStart()
    {
        TouchCount.Value += CValue;
    }
}
