/*
 * Singleton MonoBehaviour whose IsDontDestroyOnLoad override returns true. OnAndroidMsg takes a
 * message string and writes it to the Unity log through Debug.Log.
 */
using EVLARO.Core;
using UnityEngine;

namespace EVLARO.Core
{
    /// <summary>
    /// 安卓调用
    /// </summary>
    public class AndroidBehaviour : MonoSingleton<AndroidBehaviour>
    {
        AndroidJavaObject activity;

        protected override bool IsDontDestroyOnLoad()
        {
            return true;
        }
        protected override void Init()
        {
            base.Init();

        }
        //加锁
        public void LockAcquire()
        {
        }
        //解锁
        public void LockRelease()
        {
        }

        void OnAndroidMsg(string msg)
        {
            Debug.Log(msg);
        }
    }
}
