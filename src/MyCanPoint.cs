using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

/// <summary>
/// Counts taps on this object. It succeeds at TouchMax taps and fails once waitDuration seconds
/// pass without enough taps.
/// </summary>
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
        if (button == null)
        {
            button = gameObject.AddComponent<Button>();
            //触摸一下，播放动画

            button.onClick.AddListener(delegate ()
            {
                // Any tap sets IsWolfCome, even before TouchMax is reached.
                IsWolfCome.Value = true;
                // TouchCount is never reset here, so taps carry over when the task restarts.
                TouchCount++;
            });
        }

        startTime = Time.time;

    }

    public override TaskStatus OnUpdate()
    {
        //点击回调
        if (TouchCount >= TouchMax)
        {
            gameObject.GetComponent<Button>().enabled = false;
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
