// Stand-in for Unity: UnityEngine.AndroidJavaObject (Java objects exist only on Android).
using System;

namespace UnityEngine
{
    /// <summary>A Java object; off Android there is no Java VM, so creating one throws.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new PlatformNotSupportedException("AndroidJavaObject is only supported on Android.");
        }

        public void Dispose()
        {
        }
    }
}
