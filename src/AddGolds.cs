/*
 * Behavior tree action that credits count gold to the current battle world's DataManager all at
 * once as it starts, and leaves OnUpdate to the base Action.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

using EVLARO.Core;


using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using EVLARO.Play;
using Worlds.Battle;

public class AddGolds : Action
{
    BattleWorld _world;
    public int count;

    public override void OnStart()
    {
        base.OnStart();
        _world = WorldBase.Current as BattleWorld;
        _world.Part<DataManager>().GoldAddition(count);

    }

 

}
