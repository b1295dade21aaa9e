/*
 * Behavior tree action that deactivates every GameObject in CloseGOs as it starts and reports
 * Success on its first update.
 */
using System.Collections.Generic;

using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class CloseGO : Action
{
    public List<GameObject> CloseGOs;

    /// <summary>
    /// Set at the end of every OnStart, so after a start OnUpdate always reaches the Success
    /// branch.
    /// </summary>
    private bool End;

    public override void OnStart()
    {
        // An empty list skips the loop, but End is still set and the task succeeds.
        if (CloseGOs.Count > 0)
        {
            for (int i = 0; i < CloseGOs.Count; i++)
            {
                CloseGOs[i].SetActive(false);
            }
        }
        End = true;
    }

    public override TaskStatus OnUpdate()
    {
        if (End)
        {
            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Running;
        }
    }

}
