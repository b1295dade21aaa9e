/*
 * Conditional that compares the shared TouchCount against CompareInt using the chosen mathType
 * (greater, less or equal) and succeeds when the comparison holds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using UnityEngine;
using Spine.Unity;
[TaskCategory("Worlds.Battle/Common")]
public class MathCount : Conditional
{
    public SharedInt TouchCount;
    public int CompareInt;
    public MathType mathType;

    public override void OnStart()
    {
        Debug.Log("Count:" + TouchCount);
    }
    public override TaskStatus OnUpdate()
    {
        switch (mathType)
        {
            case MathType.Than:
                if (TouchCount.Value > CompareInt)
                {
                    return TaskStatus.Success;
                }
                break;
            case MathType.Less:
                if (TouchCount.Value < CompareInt)
                {
                    return TaskStatus.Success;
                }
                break;
            case MathType.Equal:
                if (TouchCount.Value == CompareInt)
                {
                    return TaskStatus.Success;
                }
                break;
        }
        // A false comparison, or a mathType outside the three cases, returns Running instead of
        // Failure, so the task waits for the count to change; e.g. with Than and CompareInt 3,
        // counts 0–3 keep it running and 4 succeeds.
        return TaskStatus.Running;
    }

}
