/*
 * Instantiates an Addressables prefab by LoadName, parents it under panel and stores it in the
 * shared _ShareAnima variable for later tasks, succeeding once loading completes.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

[TaskCategory("Worlds.Battle/Common")]
public class LoadAnima : Action
{
    public string LoadName;
    public SharedGameObject _ShareAnima;
    public Transform panel;
    /// <summary>
    /// OnStart clears this flag, so each run waits for its own load. The loader sets it when the
    /// instance is ready, and OnUpdate polls it.
    /// </summary>
    bool IsComplete;
    public override void OnStart()
    {
        IsComplete = false;
        AnimLoad(LoadName);
    }

    /// <summary>
    /// Being async void, this returns to OnStart at the await, and the rest runs when the load
    /// finishes.
    /// </summary>
    private async void AnimLoad(string name) {
        GameObject _tAnim = await Addressables.InstantiateAsync(name, null, false, true).Task;
        _tAnim.transform.SetParent(panel);
        _ShareAnima.Value = _tAnim;
        IsComplete = true;
    }
    //任务执行方法
    public override TaskStatus OnUpdate() {
        if (IsComplete)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}
