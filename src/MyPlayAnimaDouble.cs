/*
 * Plays AnimaName on the child chosen by AnimaId; that skeleton's Spine events add a click Button
 * and, unless IsPoint is set, start "Anim01" on child 1. Child 1's "DarRen" event opens window 1,
 * and its "DarRenOver" event opens window 3 if no click was recorded. Clicks in window 1 set
 * IsPoint, and clicks in window 2 play "Anim04" and close it. The task succeeds once the first
 * animation's length has passed and "DarRenOver" has fired.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using EVLARO.Core;
using Worlds.GameMap;
using Worlds.Battle;
[TaskCategory("Worlds.Battle/Common")]
public class MyPlayAnimaDouble : Action
{
    public List<SkeletonGraphic> Graphic;
    float startTimeXiMen;
    float startTimePan;
    public string AnimaName;
    public int AnimaId;
    bool IsPan;
    bool IsXiMen;
    float waitDurationPan;
    float waitDurationXiMen;
    public SharedBool IsPoint;
    public SharedInt WindowId;
    Button button;
    public override void OnStart()
    {
        IsPan = false;
        IsXiMen = false;
        // IsPoint is cleared at start, so only a click during this run sets it.
        IsPoint.Value = false;
        Graphic = new List<SkeletonGraphic>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Graphic.Add(transform.GetChild(i).GetComponent<SkeletonGraphic>());
        }

        // AnimaId indexes the list rebuilt above and must be below the child count.
        Graphic[AnimaId].AnimationState.Event += AnimationState_Event;


        Graphic[AnimaId].AnimationState.SetAnimation(0, AnimaName, false).MixBlend = MixBlend.First;
        waitDurationXiMen = Graphic[AnimaId].skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation(AnimaName).Duration;
        startTimeXiMen = Time.time;
    }

    private void AnimationState_Event(TrackEntry trackEntry, global::Spine.Event e)
    {
        // This runs for any Spine event on the AnimaId skeleton; SetWindow creates the button only
        // the first time.
        SetWindow();

        if (!IsPoint.Value)
        {
            Graphic[1].AnimationState.Event += Anima_PanJinLian_Event;
            Graphic[1].AnimationState.SetAnimation(0, "Anim01", false); //回应西门庆
            trackEntry.MixBlend = MixBlend.First;
            waitDurationPan = Graphic[1].skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation("Anim01").Duration;
            startTimePan = Time.time;
        }
       
    }

    private void SetWindow()
    {
        if (button == null)
        {
            button = gameObject.AddComponent<Button>();
            //触摸一下，播放动画

            button.onClick.AddListener(delegate () {
                
                // WindowId gives the click its meaning. In window 1 a click sets IsPoint. In
                // window 2 it plays the reply animation and sound and resets WindowId to 0. Other
                // values ignore the click.
                if(WindowId.Value == 1)
                {
                    IsPoint.Value = true;
                }

                if (WindowId.Value == 2)
                {
                    Graphic[1].AnimationState.SetAnimation(0, "Anim04", false).MixBlend = MixBlend.First;
                    MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync("SFX_EasterEgg_23");

                    WindowId.Value = 0;

                }
            });
            
        }
    }

    private void Anima_PanJinLian_Event(TrackEntry trackEntry, global::Spine.Event e)
    {
        if (e.Data.Name == "DarRen")
        {
            WindowId.Value = 1;
        }
        if (e.Data.Name == "DarRenOver")
        {
            if (!IsPoint.Value)
            {
                WindowId.Value = 3;//主角流泪对话显示
            }

            // IsPan is set whether or not IsPoint is set, so the end of child 1's animation always
            // completes that half of the wait.
            IsPan = true;
        }
    }

    public override TaskStatus OnUpdate()
    {
        // E.g. with a 4 s first animation, IsXiMen turns true after 4 s; Success needs both flags,
        // and only OnStart clears them.
        if ((startTimeXiMen+ waitDurationXiMen <Time.time))
        {
            IsXiMen = true;
        }
        if (IsPan && IsXiMen)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}
