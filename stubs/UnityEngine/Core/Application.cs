// Stand-in for Unity: UnityEngine.Application, RuntimePlatform, Screen, SystemInfo, Cursor.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public static class Application
    {
        internal static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");

        public static string persistentDataPath => s_persistentDataPath;

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets");

        /// <summary>
        /// The platform is fixed at LinuxPlayer and isPlaying at true, whatever runs the code,
        /// while Unity reports the real platform and gives false for isPlaying in edit mode.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static bool isPlaying => true;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Ends the frame driver's run.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            FrameDriver.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            SetResolution(1920, 1080, true);
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem =>
            "Linux " + Environment.OSVersion.Version + " " + (Environment.Is64BitOperatingSystem ? "64bit" : "32bit");
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        internal static Texture2D s_texture;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            s_texture = texture;
        }
    }
}
