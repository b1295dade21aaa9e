// Stand-in for Steamworks.NET: SteamAPI and SteamUserStats. Steam is a sign-in and ownership check,
// and no Steam client is here: SteamAPI.Init always refuses, and nothing makes the check pass.
namespace Steamworks
{
    /// <summary>The Steam client connection: never made here.</summary>
    public static class SteamAPI
    {
        /// <summary>Always false: there is no Steam client to sign in to or to confirm ownership.</summary>
        public static bool Init()
        {
            return false;
        }

        /// <summary>Dispatches Steam callbacks; there are none without a connection.</summary>
        public static void RunCallbacks()
        {
        }

        public static void Shutdown()
        {
        }
    }

    /// <summary>Achievements and stats of the signed-in user: refused, as Steam is not running.</summary>
    public static class SteamUserStats
    {
        /// <summary>False: Steam is not running, so nothing is set.</summary>
        public static bool SetAchievement(string name)
        {
            return false;
        }

        /// <summary>False: Steam is not running, so nothing is stored.</summary>
        public static bool StoreStats()
        {
            return false;
        }
    }
}
