/*
 * Behavior tree action that shows the HeBoAttack object and waits for its IsEndAttack flag, with
 * WaitAudioTime at 1.6 meanwhile. When the flag is set, it hides the object, switches the shared
 * animation names to "Anim04" and "Anim06", cuts WaitAudioTime to 0.2 and returns Failure.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;


public class CanAttack : Action
{
    public HeBoAttack CanMove;

    public SharedString HeBoAnim03;
    public SharedString HeBoAnim04;
    public SharedFloat WaitAudioTime;

    public override void OnStart()
    {
        this.CanMove.gameObject.SetActive(true);
        this.WaitAudioTime.Value = 1.6f;
    }

    public override TaskStatus OnUpdate()
    {
        if (this.CanMove.IsEndAttack)
        {
            this.CanMove.gameObject.SetActive(false);
            this.HeBoAnim03.Value = "Anim04";
            this.HeBoAnim04.Value = "Anim06";
            this.WaitAudioTime.Value = 0.2f;
            // Failure is the only result that ends this task; it never returns Success.
            return TaskStatus.Failure;
        }
        return TaskStatus.Running;
    }
}
