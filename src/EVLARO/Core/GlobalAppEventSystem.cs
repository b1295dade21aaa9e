/*
 * A MonoSingleton that relays Unity's Update and LateUpdate to two public delegates, so code
 * outside MonoBehaviours can add per-frame handlers.
 */
using System;
using UnityEngine;
namespace EVLARO.Core
{
    //定义游戏事件
    public class GlobalAppEventSystem : MonoSingleton<GlobalAppEventSystem>
    {
        public Action UpdateListener;
        public Action LateUpdateListener;
        protected override bool IsDontDestroyOnLoad()
        {
            return true;
        }
        void Update()
        {
            // An Action with no handlers is null, and invoking it would throw, so the check comes
            // first.
            if (UpdateListener != null)
                UpdateListener();
        }
        void LateUpdate()
        {
            if (LateUpdateListener != null)
                LateUpdateListener();
        }
    }
}
