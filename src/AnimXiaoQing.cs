/*
 * Reacts to Spine animation events: a "Money" event adds the event's integer payload as gold to
 * the current battle's data, and an "Audio" event plays the sound named by the event's string.
 */
using BehaviorDesigner.Runtime.Tasks;
using EVLARO.Core;
using Spine;
using Spine.Unity;
using UnityEngine;
using Worlds.Battle;

public class AnimXiaoQing : PlayAnimaBase
{
    BattleWorld _world;
    int count;
    public override void OnStart()
    {
        base.OnStart();
        // Play_Event reads _world, so it must be set here before any event arrives.
        _world = EVLARO.Play.WorldBase.Current as BattleWorld;
    }
    public override void Play_Event(TrackEntry trackEntry, Spine.Event e)
    {     
        if (e.Data.Name == "Money")
        {
            _world.Part<DataManager>().GoldAddition(e.Data.Int);
        }
        if (e.Data.Name == "Audio")
        {
            AudioManagerSource.I.PlayAsync(e.String);
        }
    }
}
