/*
 * Chooses an animation name from how many times easter egg 2 has been counted in the current
 * battle's record. It writes the name to a shared string and succeeds on the first update.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Worlds.Battle;
using Worlds.GameMap;

public class YwSelect : Action
{
    GameRecordData gameRecordData;
    BattleWorld world;
    int count;
    public SharedString AnimaName;
    public override void OnStart()
    {
        world = EVLARO.Play.WorldBase.Current as BattleWorld;
        gameRecordData = GameRecordDatas.RecordDatas.Records[world.RecordDataIndex];
        // PlaySpineCount adds to this same easter egg key when its "Value_Add_1" event fires.
        count = gameRecordData.ScoreRecord.EasterEggGetCount(2);
        if (count == 0)
        {
            AnimaName.Value = "Anim03";
        }
        else if (count == 1)
        {
            AnimaName.Value = "Anim04";
        }
        else if (count == 2)
        {
            AnimaName.Value = "Anim05";
        }
        else
        {
            // A count of three or more, or any value not matched above, falls through to a random
            // choice.
            SetRandomName();
        }
    }
    void SetRandomName()
    {
        // The integer overload of Random.Range excludes its upper bound, so this yields 3, 4 or 5,
        // giving "Anim03", "Anim04" or "Anim05".
        int RandomValue = UnityEngine.Random.Range(3, 6);
        AnimaName.Value = "Anim0" + RandomValue;
    }
    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Success;
    }
}
