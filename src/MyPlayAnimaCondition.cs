/*
 * Plays one of two animation pairs on the first two child SkeletonGraphics, chosen by the shared
 * IsPoint flag. When IsPoint is set, the first child's "Over" event adds easter egg 1 to the
 * current record. When it is not set, the second child's events drive the shared WindowId. The
 * task succeeds once the first animation's length has passed and WindowId is 0, so an open window
 * keeps it running.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using EVLARO.Core;
using Worlds.Battle;
using Worlds.GameMap;

[TaskCategory("Worlds.Battle/Common")]
public class MyPlayAnimaCondition : Action
{
    public List<SkeletonGraphic> Graphic;
    public SharedBool IsPoint;
    public string AnimaName1;
    public string AnimaName2;
    public string AnimaName3;
    public string AnimaName4;
    float startTime;
    float waitDuration;
    public SharedInt WindowId;

    GameRecordData gameRecordData;
    BattleWorld world;
    public override void OnStart()
    {
        world = EVLARO.Play.WorldBase.Current as BattleWorld;
        gameRecordData = GameRecordDatas.RecordDatas.Records[world.RecordDataIndex];

        // The list is rebuilt from the children on every start, replacing any inspector value;
        // children 0 and 1 must both have a SkeletonGraphic.
        Graphic = new List<SkeletonGraphic>();
        for (int i = 0; i < transform.childCount; i++)
        {
           Graphic.Add(transform.GetChild(i).GetComponent<SkeletonGraphic>());
        }

        string animaxi;
        string animapan;
        // IsPoint true picks AnimaName1 and AnimaName3 and plays the sound effect; false picks
        // AnimaName2 and AnimaName4 with no sound.
        if (IsPoint.Value)
        {
            animaxi = AnimaName1;
            animapan = AnimaName3;
            MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync("SFX_EasterEgg_23");
        }
        else
        {
            animaxi = AnimaName2;
            animapan = AnimaName4;
        }

        TrackEntry te = Graphic[0].AnimationState.SetAnimation(0, animaxi, false);
        // These handlers are removed before being added on every start, so restarts do not stack
        // them and the bonus is added once per event.
        Graphic[0].AnimationState.Event -= AnimationState_XiMen;
        Graphic[0].AnimationState.Event += AnimationState_XiMen;
        te.MixBlend = MixBlend.First;
        // Only the first animation's length sets the wait; the second child's animation is not
        // timed.
        waitDuration = Graphic[0].skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation(animaxi).Duration;
        startTime = Time.time;

        TrackEntry te1 = Graphic[1].AnimationState.SetAnimation(0, animapan, false);
        Graphic[1].AnimationState.Event -= AnimationState_Pan;
        Graphic[1].AnimationState.Event += AnimationState_Pan;
        te1.MixBlend = MixBlend.First;
    }

    private void AnimationState_XiMen(TrackEntry trackEntry, global::Spine.Event e)
    {
        if (IsPoint.Value && e.Data.Name == "Over")
        {
            gameRecordData.ScoreRecord.EasterEggAdd(1);
        }
    }

    private void AnimationState_Pan(TrackEntry trackEntry, global::Spine.Event e)
    {
        // "DiaoLuo" opens window 2 and "DarRenOver" sets WindowId back to 0, which OnUpdate waits
        // for.
        if (!IsPoint.Value) {
            if (e.Data.Name == "DiaoLuo")
            {
                WindowId.Value = 2;
            }
            if (e.Data.Name == "DarRenOver")
            {
                WindowId.Value = 0;
            }
        }
    }

    public override TaskStatus OnUpdate()
    {
        // E.g. with a 3 s first animation and IsPoint false, the task keeps running after 3 s
        // until "DarRenOver" sets WindowId to 0, unless it already was 0.
        if ((startTime + waitDuration < Time.time) && WindowId.Value == 0)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}
