/*
 * Counts play-end notifications and invokes PlayEndAction for at most max of them; any later calls
 * are ignored.
 */
using System;
using UnityEngine;

/// <summary>
/// 特效物体，播放结束时触发回调
/// </summary>
public class FX : MonoBehaviour
{
    public Action PlayEndAction;

    public int max = 1;

    int num = 0;

    public void OnFXPlayEnd()
    {
        if (num >= max)
        {
            return;
        }
        num++;
        PlayEndAction?.Invoke();
    }
}
