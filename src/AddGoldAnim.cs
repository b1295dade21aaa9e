/*
 * Behavior tree action that spawns count gold Spine effects under panel one after another, plays
 * "Anim01" once on each and credits one gold per spawn to the battle world's DataManager. OnStart
 * records the start time and starts the asynchronous spawn loop, which then runs on its own, apart
 * from the tree's ticks. OnUpdate only watches the clock, and once waitTime seconds have passed it
 * hides every object collected in gos and reports Success.
 */
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using EVLARO.Core;
using Worlds.GameMap;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using System;
using UnityEngine.AddressableAssets;
using Random = UnityEngine.Random;
using Worlds.Battle;
using EVLARO.Play;

public class AddGoldAnim : BehaviorDesigner.Runtime.Tasks.Action
{
    private BattleWorld _world;

    public int count;

    public Transform panel;

    private float startTime;
    /// <summary>
    /// Seconds after OnStart before the task succeeds, whatever count is.
    /// </summary>
    private float waitTime=5f;

    private List<GameObject> gos = new List<GameObject>();
    public override void OnStart()
    {
        base.OnStart();
        _world = WorldBase.Current as BattleWorld;
        startTime = Time.time;
        AnimLoad("Async/LoadSpine/Gold");
    }
    private async void AnimLoad(string name)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject a = await Addressables.InstantiateAsync(name).Task;
            a.transform.SetParent(panel);
            a.transform.localPosition = Vector3.zero;
            // The int overload of Random.Range excludes its maximum, so the offset is whole: x
            // from -10 to 9 and y from 5 to 34 from panel's origin.
            float w = Random.Range(-10, 10);
            float h =  Random.Range(5, 35);
            a.transform.localPosition = new Vector3(a.transform.localPosition.x + w, a.transform.localPosition.y+h,0);
            var entry = a.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "Anim01", false);
            gos.Add(a);
            entry.MixBlend = MixBlend.Setup;
            // Gold is credited as each coin appears, so count coins add count gold in total.
            _world.Part<DataManager>().GoldAddition(1);
            // Sleeps about 100 ms on a thread-pool thread and awaits it, so the next
            // InstantiateAsync starts roughly 100 ms later.
            await System.Threading.Tasks.Task.Run(() =>
            {
                WaitTime();
            });
        }
    }

    public static void WaitTime()
    {
        System.Threading.Thread.Sleep(100);
    }

    private void DestoryGo()
    {
        for (int i = 0; i < gos.Count; i++)
        {
            gos[i].gameObject.SetActive(false);
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (startTime + waitTime < Time.time)
        {
            DestoryGo();
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}
