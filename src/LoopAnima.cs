/*
 * Starts the named Spine animation looping on track 0 of the first SkeletonGraphic and the first
 * SkeletonAnimation found under this object, covering both UI and world-space skeletons.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using UnityEngine;
using Spine.Unity;

[TaskCategory("Worlds.Battle/Common")]
public class LoopAnima : Action
{
    public string AnimaName;
    public SkeletonGraphic Graphic;
    public SkeletonAnimation GraphicAnima;
    public override void OnStart()
    {
        Graphic = transform.GetComponentInChildren<SkeletonGraphic>();
        // Each kind is set up only when found, so an object may have one, both or neither.
        if (Graphic != null)
        {
            TrackEntry te =  Graphic.AnimationState.SetAnimation(0, AnimaName, true);
            te.MixBlend = MixBlend.First;
        }

        GraphicAnima = transform.GetComponentInChildren<SkeletonAnimation>();
        if (GraphicAnima != null)
        {
            TrackEntry te = GraphicAnima.AnimationState.SetAnimation(0, AnimaName, true);
            te.MixBlend = MixBlend.First;
        }
    }
}
