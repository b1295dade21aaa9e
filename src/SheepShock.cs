/*
 * Behavior Designer action that returns Success while the shared IsWolfCome flag is set and
 * Failure otherwise, so it never stays Running.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Worlds.Battle;
using EVLARO.Core;

    /// <summary>
    /// 小羊惊慌
    /// </summary>
    public class SheepShock : Action
    {
    public SharedBool IsWolfCome;
 

    public override TaskStatus OnUpdate()
    {

        if (IsWolfCome.Value)
        {
                     
            return TaskStatus.Success;
        }

        return TaskStatus.Failure;
    }
}
