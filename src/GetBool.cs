/*
 * Action that stays Running until shared getBool equals Value and then succeeds; it never fails,
 * so it acts as a wait on a shared flag.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
public class GetBool : Action
{
    public SharedBool getBool;
    public bool Value;
    public override TaskStatus OnUpdate()
    {
        if (getBool.Value == Value)
        {
            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Running;
        }
    }
}
