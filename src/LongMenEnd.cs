/*
 * Action that, as it starts, adds easter egg 7 to the current game record's score if shared IsHelp
 * is true, the flag LongMenEvent sets. The record is found through the battle world's
 * RecordDataIndex, and OnUpdate is left to the base Action.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using EVLARO.Core;
using Worlds.GameMap;
using UnityEngine.UI;
using Spine;
using System;
using UnityEngine.AddressableAssets;
using Random = UnityEngine.Random;
using Worlds.Battle;
using EVLARO.Play;

public class LongMenEnd : BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedBool IsHelp;

    GameRecordData gameRecordData;
    Worlds.Battle.BattleWorld world;
    public override void OnStart()
    {
        world = WorldBase.Current as Worlds.Battle.BattleWorld;
        gameRecordData = GameRecordDatas.RecordDatas.Records[world.RecordDataIndex];
        if (IsHelp.Value)
        {
            gameRecordData.ScoreRecord.EasterEggAdd(7);
        }
    }
}
