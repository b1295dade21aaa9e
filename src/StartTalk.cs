/*
 * Behavior Designer action that sets StartDH on the assigned BehaviorDesignerTalkComp; StartDH
 * tasks poll that flag. If none is assigned, it logs an error instead.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Worlds.Battle;
using EVLARO.Core;

    /// <summary>
    /// 对话
    /// </summary>
    public class StartTalk : Action
{
    public BehaviorDesignerTalkComp BDTalkComp;

    public override void OnStart()
    {
        if (BDTalkComp == null)
        {
            Debug.LogError("缺少BDTalkComp");
            return;
        }
        BDTalkComp.StartDH = true;
    }

}
