/*
 * Conditional that succeeds while the shared TouchCount is below TouchMax and fails once it
 * reaches it; e.g. TouchMax 3 succeeds for counts 0–2.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using UnityEngine;
using Spine.Unity;
[TaskCategory("Worlds.Battle/Common")]
public class MyCount : Conditional
{
    public SharedInt TouchCount;
    public int TouchMax;

    public override void OnStart()
    {
        Debug.Log("Count:"+ TouchCount);
    }
    public override TaskStatus OnUpdate()
    {
        if (TouchCount.Value < TouchMax)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Failure;
    }

}
