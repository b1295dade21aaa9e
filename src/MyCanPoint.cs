/*
 * Counts clicks on a Button added to this object, setting the shared IsWolfCome flag on each
 * click. It succeeds once TouchMax clicks are reached and fails if waitDuration seconds pass
 * first.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

[TaskCategory("Worlds.Battle/Common")]
public class MyCanPoint : Conditional
{
    public bool TouchType;
    public int TouchCount;
    public int TouchMax;
    float startTime;
    public float waitDuration;

    Button button;

    public SharedBool IsWolfCome;

    public bool CanTouch;

    public override void OnStart()
    {
        // The button is created once; later starts only re-enable it and restart the timer.
        if (button == null)
        {
            button = gameObject.AddComponent<Button>();
            //触摸一下，播放动画

            button.onClick.AddListener(delegate ()
            {
                IsWolfCome.Value = true;
                // Taps carry over when the task restarts after a failure; a success starts the
                // count again.
                TouchCount++;
            });
        }

        startTime = Time.time;
        gameObject.GetComponent<Button>().enabled = true;

    }

    /// <summary>
    /// The count is checked before the timer, so reaching TouchMax in the same frame that time runs
    /// out still succeeds; e.g. with TouchMax 3 and waitDuration 5, a third click within 5 seconds
    /// disables the button and returns Success.
    /// </summary>
    public override TaskStatus OnUpdate()
    {
        //点击回调
        if (TouchCount >= TouchMax)
        {
            gameObject.GetComponent<Button>().enabled = false;
            TouchCount = 0;
            return TaskStatus.Success;
        }
        
        //倒计时后，狼人自动出现
        if ((startTime + waitDuration) < Time.time)
        {

            return TaskStatus.Failure;
        }
        return TaskStatus.Running;
    }
}
