using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace EVLARO.Core
{
    /// <summary>
    /// One live instance of T, made on the first read of I (and again after it was destroyed).
    /// A T with inspector fields comes from its prefab "EVLARO/Singletons/{T}"; any other T gets
    /// a new GameObject. Init runs once per instance, right after it is made.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T _instance;

        public static T I
        {
            get
            {
                if (_instance == null)
                {
                    _instance = create();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Called once when the instance is made.
        /// </summary>
        protected virtual void Init()
        {
        }

        /// <summary>
        /// True keeps the instance across scene loads.
        /// </summary>
        protected virtual bool IsDontDestroyOnLoad()
        {
            return false;
        }

        private static T create()
        {
            GameObject go;
            if (hasInspectorFields(typeof(T)))
            {
                go = Addressables.InstantiateAsync("EVLARO/Singletons/" + typeof(T).Name).WaitForCompletion();
            }
            else
            {
                go = new GameObject();
            }
            go.name = typeof(T).Name;
            T instance = go.GetComponent<T>();
            if (instance == null)
            {
                instance = go.AddComponent<T>();
            }
            _instance = instance;
            if (instance.IsDontDestroyOnLoad())
            {
                DontDestroyOnLoad(go);
            }
            instance.Init();
            return instance;
        }

        /// <summary>
        /// True when T declares a field that Unity serializes and that refers to an asset or scene
        /// object (directly, or as an array, a list or a serializable class holding one).
        /// </summary>
        private static bool hasInspectorFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoSingleton<T>); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsDefined(typeof(NonSerializedAttribute), false);
                    if (serialized && refersToObject(field.FieldType, 0))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool refersToObject(Type type, int depth)
        {
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (depth > 2 || typeof(Delegate).IsAssignableFrom(type) || type.IsPrimitive || type == typeof(string))
            {
                return false;
            }
            if (type.IsArray)
            {
                return refersToObject(type.GetElementType(), depth + 1);
            }
            if (type.IsGenericType && typeof(IList).IsAssignableFrom(type))
            {
                return refersToObject(type.GetGenericArguments()[0], depth + 1);
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (refersToObject(field.FieldType, depth + 1))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
