/*
 * Action that broadcasts StoryMode_UnlockYanBing on the battle messenger with a null payload as it
 * starts; OnUpdate defers to the base Action.
 */
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using EVLARO.Play;
using Worlds.Battle;

public class EndGuide : Action
{
    BattleWorld _world;
    public override void OnStart()
    {
        _world = WorldBase.Current as BattleWorld;
        _world.Messenger.Broadcast(BattleWorldMsgID.StoryMode_UnlockYanBing, null);
    }

    public override TaskStatus OnUpdate()
    {
        return base.OnUpdate();
    }
}
