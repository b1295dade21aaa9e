/*
 * Behavior tree action that spawns one soldier of the EnemyName type on the battle terrain when it
 * starts. createSoldier creates the soldier under the terrain transform and gives it the point
 * list of curvyPath as its path and StartPos's local position. It then applies the soldier's
 * config and broadcasts Soldier_Create with the data on the battle messenger.
 */
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

using PelneVik;
using Worlds.Battle;
using EVLARO.Play;

public class ChuJi : Action
{
    private BattleWorld world;
    public CurvyPath curvyPath;
    public Transform StartPos;
    public string EnemyName;
    public override void OnStart()
    {
        world = WorldBase.Current as BattleWorld;
        createSoldier();
    }

    private void createSoldier()
    {
        // With no path nothing is created and nothing is broadcast.
        if(curvyPath == null)
        {
            Debug.LogError("找不到路径");
            return;
        }
        var config = GlobalConfig.SoldierConfigs[EnemyName];
        var sposition = StartPos.localPosition;
        var data = SoldierBase.Create(world.Terrain.transform);

        data.TerrainPath = curvyPath.pointList;


        data.LocalPos = sposition;
        data.ResetConfig(config, true);


        world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, data);
    }
}
