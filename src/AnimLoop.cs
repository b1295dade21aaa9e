/*
 * PlayAnimaBase task whose OnUpdate returns Success on its first tick, ignoring the base class's
 * timing.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

using EVLARO.Core;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class AnimLoop : PlayAnimaBase
{
    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Success;
    }
}
