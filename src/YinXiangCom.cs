/*
 * Plays a Spine animation with a sound effect on click, then ignores further clicks until the
 * animation fires its Over event.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using EVLARO;
using EVLARO.Core;

public class YinXiangCom : MonoBehaviour,IPointerClickHandler
{
    /// <summary>
    /// Defaults to false, so clicks before Start are ignored.
    /// </summary>
    private bool YXCD ;
    private SkeletonGraphic YinXiangSpine;
    private void Start()
    {
        YinXiangSpine =transform.GetComponentInChildren<SkeletonGraphic>();
        YXCD = true;
        YinXiangSpine.AnimationState.Event += Play_Event;
    }
    void Play_Event (TrackEntry trackEntry, Spine.Event e) {
        string evt_name = e.Data.Name;
        // Only the Over event allows clicks again; other events are ignored.
        if (evt_name == "Over")
        {
            YXCD = true;
        }
    }

    private void PlayYinXiang()
    {
        YinXiangSpine.AnimationState.SetAnimation(0, "Anim02", false).MixBlend = MixBlend.Setup;
        // Cleared after starting the animation, so a click during playback does not restart it.
        YXCD = false;
        MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_EasterEgg_QF");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (YXCD)
        {
            PlayYinXiang();
        }
    }
}
