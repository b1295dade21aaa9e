/*
 * One-shot action that, on start, finds the current battle world's record entry by its
 * RecordDataIndex and adds the configured EggId to that record's score.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using EVLARO.Core;
using Worlds.Battle;
using Worlds.GameMap;
[TaskCategory("Worlds.Battle/Common")]
public class GetScoreRecord : Action
{
    GameRecordData gameRecordData;
    BattleWorld world;
    public int EggId;
    public override void OnStart()
    {
        base.OnStart();
        world = EVLARO.Play.WorldBase.Current as BattleWorld;
        gameRecordData = GameRecordDatas.RecordDatas.Records[world.RecordDataIndex];
        gameRecordData.ScoreRecord.EasterEggAdd(EggId);

    }


    
}
