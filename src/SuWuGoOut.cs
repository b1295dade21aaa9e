/*
 * Action that succeeds at once when shared State equals CurState and fails otherwise. A match on
 * state 1 also sets shared LookTou to true.
 */
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Spine;
using Spine.Unity;

public class SuWuGoOut : Action
{
    public SharedInt State;
    public SharedBool LookTou;
    public int CurState;

    public override TaskStatus OnUpdate()
    {
        if (CurState == State.Value)
        {
            if (State.Value == 1)
            {
                LookTou.Value = true;
            }
            return TaskStatus.Success;
        }
        return TaskStatus.Failure;
    }
}
