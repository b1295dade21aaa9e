// Stand-in for Unity: UnityEngine.SceneManagement (scenes are empty placeholder scenes here).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes here hold no content. LoadScene and LoadSceneAsync accept any name and make an empty
    /// placeholder scene named after the file part of the path, whereas Unity refuses a scene that
    /// is not in the build settings.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        private static int s_nextHandle;

        internal readonly int handle = ++s_nextHandle;
        internal string name;
        internal string path;
        internal bool isPlaceholder;
        internal bool isLoaded = true;
    }

    public struct Scene
    {
        internal readonly SceneData _data;

        internal Scene(SceneData data)
        {
            _data = data;
        }

        public string name => _data?.name;

        public bool isLoaded => _data != null && _data.isLoaded;

        public bool IsValid()
        {
            return _data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            SceneData d = _data;
            return GameObject.AllLive.Where(g => g.transform._parent == null && g._scene == d).ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a._data == b._data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a._data != b._data;
        }

        public override bool Equals(object o)
        {
            return o is Scene s && s._data == _data;
        }

        public override int GetHashCode()
        {
            return _data?.handle ?? 0;
        }
    }

    public static class SceneManager
    {
        internal static SceneData ActiveData;
        internal static SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
        private static readonly List<SceneData> s_loaded = new List<SceneData>();

        static SceneManager()
        {
            ResetScenes();
        }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount => s_loaded.Count;

        public static Scene GetActiveScene()
        {
            return new Scene(ActiveData);
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(s_loaded[index]);
        }

        /// <summary>Loads the scene in the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            FrameDriver.NextFrame(() => LoadPlaceholderScene(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            void Step()
            {
                if (!op.allowSceneActivation)
                {
                    // While activation is held back, progress jumps straight to 0.9, whereas Unity
                    // raises it step by step as the scene loads.
                    op.progress = 0.9f;
                    FrameDriver.NextFrame(Step);
                    return;
                }
                LoadPlaceholderScene(sceneName, mode);
                op.Complete();
            }
            FrameDriver.NextFrame(Step);
            return op;
        }

        internal static void LoadPlaceholderScene(string name)
        {
            LoadPlaceholderScene(name, LoadSceneMode.Single);
        }

        /// <summary>Now: (Single) destroys the loaded scenes' objects except DontDestroyOnLoad ones, then makes an empty placeholder scene, raising sceneLoaded.</summary>
        internal static void LoadPlaceholderScene(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_loaded.ToList())
                {
                    Unload(old);
                }
            }
            var data = new SceneData
            {
                name = System.IO.Path.GetFileNameWithoutExtension(name.Replace('\\', '/')),
                path = name,
                isPlaceholder = true
            };
            s_loaded.Add(data);
            if (mode == LoadSceneMode.Single || ActiveData == null)
            {
                ActiveData = data;
            }
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        private static void Unload(SceneData scene)
        {
            foreach (GameObject go in new Scene(scene).GetRootGameObjects())
            {
                Object.DestroyNow(go);
            }
            scene.isLoaded = false;
            s_loaded.Remove(scene);
            if (ActiveData == scene)
            {
                ActiveData = null;
            }
        }

        /// <summary>Frame driver reset: forgets every scene and makes a fresh empty placeholder scene active.</summary>
        internal static void ResetScenes()
        {
            s_loaded.Clear();
            ActiveData = null;
            DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
            ActiveData = new SceneData { name = "Placeholder", path = "Placeholder", isPlaceholder = true };
            s_loaded.Add(ActiveData);
        }
    }
}
