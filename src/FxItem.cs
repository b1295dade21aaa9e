/*
 * Connects a Spine SkeletonGraphic to a parent FX. When the animation raises an event whose name
 * is OnFXPlayEnd, the parent FX is notified, and that FX applies its own limit.
 */
using UnityEngine;
using Spine.Unity;
public class FxItem : MonoBehaviour
{
    public FX fx;
    void Awake()
    {
        SkeletonGraphic skeletonGraphic = GetComponent<SkeletonGraphic>();
        // Without a skeleton component and data asset there is no AnimationState to subscribe to,
        // so the hook is skipped.
        if (skeletonGraphic == null || skeletonGraphic.skeletonDataAsset == null) return;
        skeletonGraphic.AnimationState.Event += onSpineEvent;
    }

    void OnDestroy()
    {
        SkeletonGraphic skeletonGraphic = GetComponent<SkeletonGraphic>();
        // Uses the same guard as Awake, so the handler is only removed where it could have been
        // added.
        if (skeletonGraphic == null || skeletonGraphic.skeletonDataAsset == null) return;
        skeletonGraphic.AnimationState.Event -= onSpineEvent;
    }
    void onSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        if (e.ToString() == "OnFXPlayEnd")
        {
            OnFXPlayEnd();
        }
    }

    /// <summary>
    /// Public so it can also be called directly; an unassigned fx is logged as an error instead of
    /// throwing.
    /// </summary>
    public void OnFXPlayEnd()
    {
        if (fx == null)
        {
            Debug.LogError("[FxItem]父级fx为空");
            return;
        }
        fx.OnFXPlayEnd();
    }
}
