/*
 * Behavior Designer action that plays the named Spine animation, looping, on track 0 of a child
 * SkeletonGraphic. It returns Running until one clip length plus AddTime has passed, then returns
 * Success. On start it also reads the current battle world's record entry.
 */
using Spine;
using Spine.Unity;
using Worlds.GameMap;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Worlds.Battle;

    /// <summary>
    /// 播放SpineAnima
    /// </summary>
    public class PlaySpineAnima : Action
    {
    public SkeletonGraphic Graphic;
    private float startTime;
    private float waitDuration;
    public float AddTime;
    public SharedString AnimaName;
    private GameRecordData gameRecordData;
    private BattleWorld world;
    public override void OnStart()
    {

        world = EVLARO.Play.WorldBase.Current as Worlds.Battle.BattleWorld;
        gameRecordData = GameRecordDatas.RecordDatas.Records[world.RecordDataIndex];          
        Graphic = transform.GetComponentInChildren<Spine.Unity.SkeletonGraphic>();        
        Graphic.AnimationState.SetAnimation(0, AnimaName.Value, true).MixBlend = MixBlend.Setup;
        // The wait covers one pass of the clip, read from the skeleton data, even though the
        // animation keeps looping.
        waitDuration = Graphic.skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation(AnimaName.Value).Duration;
        startTime = Time.time;

    }

    public override TaskStatus OnUpdate()
    {

        // Example: start at 10 s, duration 1.5 and AddTime 0.5 keep the task Running until
        // Time.time passes 12.
        if (startTime + waitDuration + AddTime < Time.time)
        {
            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Running;
        }
    }
}
