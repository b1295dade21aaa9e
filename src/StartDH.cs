/*
 * Behavior Designer action that keeps returning Running until the BehaviorDesignerTalkComp on the
 * same object has StartDH set, then returns Success.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Worlds.Battle;
using EVLARO.Core;
    /// <summary>
    /// 开始对话
    /// </summary>
    public class StartDH : Action
    {       
    public BehaviorDesignerTalkComp BdtalkComp;


    public override void OnStart()
    {
        // This runs on every start and replaces any inspector value. If no component is found, the
        // task runs forever.
        BdtalkComp = this.GetComponent<BehaviorDesignerTalkComp>();
    }

    public override TaskStatus OnUpdate()
    {
        if(BdtalkComp != null)
        {
            if (BdtalkComp.StartDH == true)
            {
                return TaskStatus.Success;
            }
        }

        return TaskStatus.Running;

    }
    }
