/*
 * Plays a non-looping Spine animation, named by a shared variable, on the child SkeletonGraphic.
 * It reports success once the animation's length plus AddTime has passed. While it plays,
 * "Value_Add_1" events add to easter egg 2 in the current battle's record, and "Audio" events play
 * sounds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using EVLARO.Core;
using Spine;
using Spine.Unity;
using UnityEngine;
using Worlds.Battle;
using Worlds.GameMap;
using Event = Spine.Event;

public class PlaySpineCount : Action
{
    public SkeletonGraphic Graphic;
    float startTime;
    float waitDuration;
    public float AddTime;
    public SharedString AnimaName;
    GameRecordData gameRecordData;
    BattleWorld world;
    public override void OnStart()
    {
        world = EVLARO.Play.WorldBase.Current as BattleWorld;
        // The record is looked up once per start, so the handler below updates the record of
        // whichever battle was current when the animation began.
        gameRecordData = GameRecordDatas.RecordDatas.Records[world.RecordDataIndex];
        Graphic = transform.GetComponentInChildren<SkeletonGraphic>();
        var track0 = Graphic.AnimationState.SetAnimation(0, AnimaName.Value, false);
        // The handler is added on every start and removed only when OnUpdate succeeds.
        Graphic.AnimationState.Event += AnimationState;
        track0.MixBlend = MixBlend.Setup;
        //动画持续时间  播放时间	
        waitDuration = Graphic.skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation(AnimaName.Value).Duration;
        startTime = Time.time;
    }
    void AnimationState(TrackEntry trackEntry, Event e)
    {
        if (e.Data.Name == "Value_Add_1")
        {
            gameRecordData.ScoreRecord.EasterEggAdd(2);
        }

        if (e.Data.Name == "Audio")
        {
            AudioManagerSource.I.PlayAsync(e.String);
        }
    }
    public override TaskStatus OnUpdate()
    {
        // For example, with a 1.5 s animation and an AddTime of 0.5, success comes on the first
        // frame that is more than 2 s after the start.
        if (startTime + waitDuration + AddTime < Time.time)
        {
            Graphic.AnimationState.Event -= AnimationState;
            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Running;
        }
    }
}
