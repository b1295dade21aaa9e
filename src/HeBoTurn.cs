/*
 * Action that closes the HeBoAttack trap once the soldier builder's CurrentTurn has passed RoadId
 * and no hero has been taken over. It then marks End, hides heBoAttack, shows PosReturn and
 * returns Failure. Every other case returns Success, including any exception from the lookups, so
 * it never stays Running.
 */
using Worlds.Battle;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using EVLARO.Play;

public class HeBoTurn : Action
{
    BattleWorld world;
    public int RoadId;
    public HeBoAttack heBoAttack;
    public GameObject PosReturn;

    public override void OnStart()
    {
        world = WorldBase.Current as BattleWorld;
    }

    public override TaskStatus OnUpdate()
    {
        try
        {
            // Example: RoadId 2 with CurrentTurn 3 and End false takes this branch, while
            // CurrentTurn 2 does not.
            if (world.Part<SoldierBuilderManager>().CurrentTurn > RoadId && heBoAttack.End == false)
            {
                heBoAttack.End = true;
                heBoAttack.gameObject.SetActive(false);
                PosReturn.gameObject.SetActive(true);
                return TaskStatus.Failure;
            }
            else
            {
                return TaskStatus.Success;
            }
        }
        catch (System.Exception)
        {
            return TaskStatus.Success;
        }
    }
}
