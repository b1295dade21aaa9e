/*
 * On start, sets every GameObject in the GOs list to the same GO_Active state.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using EVLARO.Core;
[TaskCategory("Worlds.Battle/Common")]
public class GosActive : Action
{
    public List<GameObject> GOs;
    public bool GO_Active;
    public override void OnStart() 
    {
        // An unassigned list leaves everything unchanged.
        if( GOs != null)
        {
            for (int i = 0; i < GOs.Count; i++) {
                GOs[i].SetActive(GO_Active);
            }
        }
        
    }
}
