/*
 * Behavior Designer action that waits until the player clicks a collider named targetName. On the
 * first start it spawns a marker prefab through Addressables, registers itself with the marker's
 * TriggerPoint and hides the marker. Each left mouse release shows the marker at the click point.
 * When the marker's trigger touches a collider with the target name, Show sets the success flag,
 * hides the marker and plays audioName if one is set. The next update returns Success.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using EVLARO.Core;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;

    public class PointGO : Action
    {
    public string targetName;
    public string audioName; // 音频名字
    protected GameObject PointObj;

    protected bool IsSuccess = false;
    protected RectTransform canvasRT;
    protected Vector2 p;


    public override void OnStart()
    {
        // Init is async and not awaited, so PointObj and canvasRT stay null until it completes.
        if (PointObj == null)
        {
            Init();
        }

    }

    private async void Init()
    {
        GameObject pointObj = await Addressables.InstantiateAsync("Worlds/Battle/PointObj").Task;
        PointObj = pointObj;
        PointObj.GetComponent<TriggerPoint>().Init(this);
        PointObj.transform.SetParent(transform);
        canvasRT = GameObject.Find("Canvas").GetComponent<RectTransform>();
        PointObj.gameObject.SetActive(false);
    }

    

    public void Show(string str)
    {
        if(str == targetName)
        {
            IsSuccess = true;
            PointObj.gameObject.SetActive(false);
            if(audioName != null)
            {
                MonoSingleton<AudioManagerSource>.I.PlayAsync(audioName);
            }
        }
    }

    public override TaskStatus OnUpdate()
    {


        if (Input.GetMouseButtonUp(0))
        {
            // canvasRT is set only after PointObj is ready, so this check also skips clicks made
            // before Init completes.
            if (canvasRT != null)
            {
                // Converts the mouse position into canvasRT's local space through Camera.main. The
                // result is then written as the marker's localPosition under this object.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRT, Input.mousePosition, Camera.main, out p);
                PointObj.gameObject.SetActive(true);
                PointObj.transform.localPosition = new Vector3(p.x, p.y, 0);
            }
        }

        if (IsSuccess)
        {
            // The flag is cleared so a later run of this task waits again.
            IsSuccess = false;
            return TaskStatus.Success;
        }                 
        else
            return TaskStatus.Running;
    }

}
