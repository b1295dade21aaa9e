/*
 * Waits WaitTime seconds and then succeeds, while setting Time.timeScale every frame from the
 * battle world's GamePause flag.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

using EVLARO.Core;
using Worlds.Battle;

[TaskCategory("Worlds.Battle/Common")]
public class MyWait : Action
{
    public float WaitTime;
    private float startTime;
    BattleWorld world;
    public override void OnStart()
    {
        world = EVLARO.Play.WorldBase.Current as BattleWorld;
        startTime = Time.time;
    }

    public override TaskStatus OnUpdate()
    {
        // A timeScale of 0 freezes Time.time, so pausing stops the countdown; a 3 s wait paused
        // for 10 s still needs 3 unpaused seconds.
        if (world.GamePause)
        {
            Time.timeScale = 0;
        }
        else {
            Time.timeScale = 1;
        }
        

        if (startTime + WaitTime < Time.time)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}
