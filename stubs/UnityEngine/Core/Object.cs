// Stand-in for Unity: UnityEngine.Object (null when destroyed, Destroy, Instantiate, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId;
        /// <summary>
        /// IDs count up from 1 for every object, including those made at run time, which Unity
        /// gives negative IDs.
        /// </summary>
        private int _id = ++s_nextId;
        private string _name = "";
        internal bool _destroyed;
        internal bool _markedForDestroy;

        public Object()
        {
        }

        public string name
        {
            get { return this is Component c ? c.gameObject?.name : _name; }
            set
            {
                if (this is Component c)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    _name = value ?? "";
                }
            }
        }

        public HideFlags hideFlags { get; set; }

        /// <summary>A field-by-field copy of a non-scene object (an asset) with its own identity.</summary>
        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy._id = ++s_nextId;
            copy._name = _name + "(Clone)";
            return copy;
        }

        public int GetInstanceID()
        {
            return _id;
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o._destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (other == null || other is Object)
            {
                return this == (Object)other;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return _id;
        }

        public override string ToString()
        {
            return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Marks obj for destruction at the end of the frame, or after t seconds of game time.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (t > 0f)
            {
                FrameDriver.s_delayedDestroys.Add((obj, Time.time + t));
                return;
            }
            if (!obj._markedForDestroy)
            {
                obj._markedForDestroy = true;
                FrameDriver.s_toDestroy.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyHierarchy();
            }
            else if (obj is Component c)
            {
                c.DestroyComponent();
            }
            else
            {
                if (obj is ScriptableObject so)
                {
                    Lifecycle.Call(so, "OnDisable");
                    Lifecycle.Call(so, "OnDestroy");
                }
                obj._destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go))
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go._scene = SceneManagement.SceneManager.DontDestroyScene;
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true, position, rotation);
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindAll(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindAll(typeof(T)).Cast<T>().ToArray();
        }

        /// <summary>The active objects and components of that type, as Unity's FindObjectsOfType finds them.</summary>
        private static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in GameObject.AllLive.ToList())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go._components)
                {
                    if (!IsNull(c) && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }
    }
}
