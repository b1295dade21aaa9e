// Stand-in for Steamworks.NET's SteamManager component: the game's Steam sign-in and ownership check.
// It always refuses: SteamAPI.Init never succeeds here, so Initialized stays false, and nothing may
// make it pass.
using Steamworks;
using UnityEngine;

/// <summary>Starts the Steam API once for the whole run and says whether it started (never, here).</summary>
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;
    private bool _initialized;

    /// <summary>False: the Steam check always refuses.</summary>
    public static bool Initialized => s_instance != null && s_instance._initialized;

    private void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        _initialized = SteamAPI.Init();
        if (!_initialized)
        {
            Debug.LogWarning("[Steamworks.NET] SteamAPI.Init() failed: Steam is not running.");
        }
    }

    private void Update()
    {
        if (_initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    private void OnDestroy()
    {
        if (s_instance != this)
        {
            return;
        }
        s_instance = null;
        if (_initialized)
        {
            SteamAPI.Shutdown();
        }
    }
}
