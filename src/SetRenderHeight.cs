/*
 * Applies the chosen renderType to the assigned BattleRenderHeight component at start; an
 * unassigned component is skipped.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Worlds.Battle;
[TaskCategory("Worlds.Battle/Common")]
public class SetRenderHeight : Action
{
    public BattleRenderHeight go;
    public RenderType renderType;
    public override void OnStart()
    {
        if(go != null)
        {
            go.RenderType = renderType;
        }
    }


}
