/*
 * Shakes TagCamera by random offsets around its starting local position for shakeDuration seconds
 * of unpaused time, then puts it back, succeeding once the shake ends.
 */
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Worlds.Battle;
[TaskCategory("Worlds.Battle/Common")]
public class SnakeCamera : Action
{
    /// <summary>
    /// The coroutine and OnUpdate share this flag, which keeps the task running while the shake
    /// continues, even past shakeDuration.
    /// </summary>
    bool shaking = false; // 是否正在震动
    Vector3 originalPosition; // 原始位置
    BattleWorld _world;
    public GameObject TagCamera;
    float shakeDuration = 5f; // 震动持续时间
    float shakeAmount = 10f; // 震动幅度
    float startTime;
    public override void OnStart()
    {
        _world = EVLARO.Play.WorldBase.Current as BattleWorld;
        startTime = Time.time;

        StartCoroutine(Shake());

    }

    public override TaskStatus OnUpdate()
    {
        // Paused frames do not count toward the shake, so the timer alone could end it too early
        // and the shaking flag covers the extra time; with 2 s paused, success comes about 7 s
        // after start.
        if(startTime + shakeDuration < Time.time && !shaking)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }

    IEnumerator Shake()
    {
        // A start during a shake does not begin a second one, which would record the shifted
        // position as the original.
        if (!shaking)
        {
            originalPosition = TagCamera.transform.localPosition; // 记录原始位置
            shaking = true; // 开始震动

            float elapsed = 0.0f;

            while (elapsed < shakeDuration)
            {
                if (!_world.GamePause)
                {
                    // 随机偏移量
                    TagCamera.transform.localPosition = originalPosition + UnityEngine.Random.insideUnitSphere * shakeAmount;

                    elapsed += Time.deltaTime;
                }
                
                yield return null;
            }

            shaking = false; // 结束震动
            TagCamera.transform.localPosition = originalPosition; // 恢复原始位置
        }
    }
}
