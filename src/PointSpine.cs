/*
 * Click-to-hit action on a looping Spine animation. The first start loads a marker object
 * asynchronously and hands it this task. Later starts reuse the marker. Mouse releases move the
 * marker to the clicked point on the canvas. The marker's TriggerPoint can call Show to report a
 * hit. "DiaoYu_Open" and "DiaoYu_Close" events open and close a window in which the task can fail
 * once one animation length has passed.
 */
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Event = Spine.Event;

public class PointSpine : Action
{
    public string targetName;
    private GameObject PointObj;
    bool IsSuccess; bool CanPoint;
    public SkeletonGraphic Graphic;
    public string AnimaName;
    float waitDuration;
    float startTime;
    RectTransform canvasRT;
    Vector2 p;
    public override void OnStart()
    {
        // A null marker means Init has not run, so the animation starts only after loading
        // finishes.
        if (PointObj == null)
        {
            Init();
        }
        else
        {
            PlayAnima();
        }
    }
    void PlayAnima()
    {
        // The marker is hidden at each new round so that an earlier click's position is not
        // carried over.
        PointObj.gameObject.SetActive(false);
        Graphic = transform.GetComponentInChildren<SkeletonGraphic>();
        // The animation loops, so the close check in OnUpdate depends on elapsed time and the
        // event window, not on the track ending.
        var track0 = Graphic.AnimationState.SetAnimation(0, AnimaName, true);
        Graphic.AnimationState.Event += AnimationState;
        track0.MixBlend = MixBlend.Setup;
        //动画持续时间  播放时间	
        waitDuration = Graphic.skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation(AnimaName).Duration;
        startTime = Time.time;
    }
    /// <summary>
    /// Until this completes, canvasRT stays null and OnUpdate ignores clicks. CanPoint also stays
    /// false, so the task keeps running.
    /// </summary>
    private async void Init()
    {
        var m1 = Addressables.InstantiateAsync("Worlds/Battle/PointObj");
        var m2 = await m1.Task;
        PointObj = m2;
        PointObj.GetComponent<TriggerPoint>().Init(this);
        PointObj.transform.SetParent(transform);
        canvasRT = GameObject.Find("Canvas").GetComponent<RectTransform>();
        PlayAnima();

    }
    /// <summary>
    /// Only a name equal to targetName counts; any other name leaves the state unchanged.
    /// </summary>
    public void Show(string str)
    {
        if (str == targetName)
        {
            IsSuccess = true;
            PointObj.gameObject.SetActive(false);
        }
    }
    void AnimationState(TrackEntry trackEntry, Event e)
    {
        if (e.Data.Name == "DiaoYu_Open")
        {
            CanPoint = true;
        }

        if (e.Data.Name == "DiaoYu_Close")
        {
            CanPoint = false;
        }
    }
    public override TaskStatus OnUpdate()
    {
        if (Input.GetMouseButtonUp(0))
        {
            if (canvasRT != null)
            {
                // Converts the screen position into the canvas rectangle's local space through the
                // main camera, so the marker lands under the cursor.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRT, Input.mousePosition, Camera.main, out p);
                PointObj.gameObject.SetActive(true);
                PointObj.transform.localPosition = new Vector3(p.x, p.y, 0);
            }
        }

        // Both conditions are needed: after one duration, failure waits until the "DiaoYu_Open"
        // window is open, which may be in a later loop.
        if (startTime + waitDuration < Time.time && CanPoint)
        {
            CanPoint = false;
            Graphic.AnimationState.Event -= AnimationState;
            return TaskStatus.Failure;
        }
        else
        {
            // A hit is acted on only when the failure condition is not met on the same frame, and
            // the flag is cleared so the next round starts fresh.
            if (IsSuccess)
            {
                IsSuccess = false;
                Graphic.AnimationState.Event -= AnimationState;
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Running;
            }
        }
    }
}
