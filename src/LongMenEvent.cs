/*
 * Action that sets shared IsHelp to true on start; LongMenEnd reads it to award easter egg 7.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Worlds.Battle;
using EVLARO.Play;

public class LongMenEvent : Action
{
    public SharedBool IsHelp;
    public override void OnStart()
    {
        IsHelp.Value = true;
    }
  
}
