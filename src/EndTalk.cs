/*
 * Behavior tree action that fetches the talk component on its own object at start, then keeps the
 * tree waiting until that component's EndTalk flag turns true.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using EVLARO.Core;
using Worlds.Battle;
[TaskCategory("Worlds.Battle/Common")]
public class EndTalk : Action
{
    public BehaviorDesignerTalkComp BdtalkComp;
    public override void OnStart()
    {
        BdtalkComp = GetComponent<BehaviorDesignerTalkComp>();
    }
    public override TaskStatus OnUpdate()
    {
        // If the component is missing, the task stays Running rather than failing.
        if (BdtalkComp != null)
        {
            if (BdtalkComp.EndTalk)
            {
                return TaskStatus.Success;
            }
        }
        return TaskStatus.Running;
    }
}
