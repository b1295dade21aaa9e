/*
 * Plays a looping Spine animation on the child SkeletonGraphic, adds a Button to this object and
 * succeeds once that button is clicked. Spine events named "ClickOn" and "ClickOff" enable and
 * disable the button, so the animation's timeline decides when a click can count.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

[TaskCategory("Worlds.Battle/Common")]
public class MyAnimation : Action
{
    public string AnimaName;
    public SkeletonGraphic Graphic;
    Button button;
    bool Touched;
    public override void OnStart()
    {
        Graphic = transform.GetComponentInChildren<SkeletonGraphic>();
        Graphic.AnimationState.Event += AnimationState_Event;
        Graphic.AnimationState.SetAnimation(0, AnimaName, true).MixBlend = MixBlend.First;
        Touched = false;

        // The button and its listener are created only on the first start and reused afterwards;
        // Touched is reset above, so each run needs a fresh click.
        if (button == null)
        {
            button = gameObject.AddComponent<Button>();
            button.onClick.AddListener(delegate()
            {
                Touched = true;
            });
        }
    }

    private void AnimationState_Event(TrackEntry trackEntry, global::Spine.Event e)
    {
        Debug.Log(e.Data.Name);
        if (e.Data.Name == "ClickOn")
        {
            Debug.Log("可以点击");
            button.enabled = true;
        }

        if (e.Data.Name == "ClickOff")
        {
            Debug.Log("不能点击");
            button.enabled = false;
        }
    }

    //任务执行方法
    public override TaskStatus OnUpdate()
    {

        if (Touched)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}
