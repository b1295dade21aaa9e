/*
 * PlayAnimaBase task that sends "Audio" Spine events to AudioManagerSource. While shared EndAnima
 * holds "Anim04", it also adds easter egg 4 to the current record's score on each such event.
 * IsComplete is set in OnStart, so OnUpdate returns Success on its first tick.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using EVLARO.Core;
using EVLARO.Play;
using Worlds.GameMap;
using UnityEngine.UI;
using Spine;

public class HeBoToEnd : PlayAnimaBase
{
    Worlds.Battle.BattleWorld world;
    private bool IsComplete;

    GameRecordData gameRecordData;

    public SharedString EndAnima;

    public override void OnStart()
    {
        base.OnStart();
        world = WorldBase.Current as Worlds.Battle.BattleWorld;
        // The record is looked up again on each start through the battle world's RecordDataIndex.
        gameRecordData = GameRecordDatas.RecordDatas.Records[world.RecordDataIndex];
        IsComplete = true;
    }

    public override void Play_Event(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "Audio")
        {
            AudioManagerSource.I.PlayAsync(e.String);
            if (EndAnima.Value == "Anim04")
            {
                gameRecordData.ScoreRecord.EasterEggAdd(4);
            }
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (IsComplete)
        {
            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Running;
        }
    }

}
