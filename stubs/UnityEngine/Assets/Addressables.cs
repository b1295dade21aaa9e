// Stand-in for Unity: Addressables (UnityEngine.AddressableAssets) over the data files under Assets/ and blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            return Start(() => (TObject)(object)AssetStore.Load(typeof(TObject), KeyOf(key)));
        }

        /// <summary>Loads every asset of the type that carries the label: those the store holds under the label's folder.</summary>
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            return Start<IList<TObject>>(() =>
            {
                var result = AssetStore.Labelled<TObject>(KeyOf(key));
                foreach (TObject t in result)
                {
                    callback?.Invoke(t);
                }
                return result;
            });
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            return Start(() =>
            {
                var prefab = (GameObject)AssetStore.Load(typeof(GameObject), KeyOf(key));
                return Object.Instantiate(prefab, parent, instantiateInWorldSpace);
            });
        }

        /// <summary>No scene file ships: the scene loaded is an empty placeholder scene of that name.</summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            return Start(() =>
            {
                SceneManager.LoadPlaceholderScene(KeyOf(key), loadMode);
                return new SceneInstance(SceneManager.GetSceneAt(SceneManager.sceneCount - 1));
            });
        }

        public static void Release<TObject>(TObject obj)
        {
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
        }

        public static void Release(AsyncOperationHandle handle)
        {
        }

        /// <summary>Destroys an instance that InstantiateAsync made.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null)
            {
                return false;
            }
            Object.Destroy(instance);
            return true;
        }

        private static AsyncOperationHandle<T> Start<T>(Func<T> work)
        {
            return new AsyncOperationHandle<T>(new AddressablesOperation<T>(work));
        }

        private static string KeyOf(object key)
        {
            return key?.ToString() ?? "";
        }
    }

    /// <summary>No asset answers the key with the type asked for.</summary>
    public class InvalidKeyException : Exception
    {
        public object Key { get; }
        public Type Type { get; }

        public InvalidKeyException(object key, Type type)
            : base("Exception of type 'UnityEngine.AddressableAssets.InvalidKeyException' was thrown., Key=" + key + ", Type=" + type)
        {
            Key = key;
            Type = type;
        }
    }

    /// <summary>Key rules: data files are read from Assets/, everything else is a blank placeholder named after the key.</summary>
    internal static class AssetStore
    {
        private static readonly Dictionary<(Type, string), Object> s_loaded = new Dictionary<(Type, string), Object>();

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>The file at the key's path under Assets/, as given or with the extension the file has; null if none.</summary>
        internal static string FindFile(string key)
        {
            string path = Path.Combine(Root, key);
            if (File.Exists(path))
            {
                return path;
            }
            string dir = Path.GetDirectoryName(path), file = Path.GetFileName(path);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string f in Directory.GetFiles(dir, file + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) == file)
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>
        /// The loaded assets of type T that carry the label: a label names the folder of their keys,
        /// its dots as slashes ("Battle.Comp" holds "Battle/Comp/X.prefab").
        /// </summary>
        internal static List<T> Labelled<T>(string label)
        {
            string folder = label.Replace('.', '/') + "/";
            var result = new List<T>();
            foreach (var pair in s_loaded)
            {
                string key = pair.Key.Item2;
                if (pair.Value != null && pair.Value is T asset && key.StartsWith(folder) && key.IndexOf('/', folder.Length) < 0)
                {
                    result.Add(asset);
                }
            }
            return result;
        }

        /// <summary>The asset for a key: a TextAsset from its file (missing file: InvalidKeyException), else a cached blank.</summary>
        internal static Object Load(Type type, string key)
        {
            if (type == typeof(TextAsset))
            {
                string file = FindFile(key) ?? throw new InvalidKeyException(key, type);
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            if (s_loaded.TryGetValue((type, key), out Object hit) && hit != null)
            {
                return hit;
            }
            string name = Path.GetFileNameWithoutExtension(key);
            Object asset;
            if (type == typeof(GameObject))
            {
                asset = GameObject.CreatePlaceholderPrefab(name);
            }
            else if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                asset = Placeholders.BlankAsset(type);
                asset.name = name;
            }
            else
            {
                throw new InvalidKeyException(key, type);
            }
            s_loaded[(type, key)] = asset;
            return asset;
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    /// <summary>A scene that Addressables loaded.</summary>
    public struct SceneInstance
    {
        public Scene Scene { get; }

        internal SceneInstance(Scene scene)
        {
            Scene = scene;
        }
    }
}
