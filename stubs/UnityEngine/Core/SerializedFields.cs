// Stand-in for Unity: which fields Unity's serializer keeps (used by Instantiate and placeholders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Fields picks the fields the way Unity's serializer does, caching the result for each type.
    /// CopyFields is what Instantiate uses to copy those fields, with Object references redirected
    /// through the map. Depth stops at 10 nested levels, as in Unity.
    /// </summary>
    internal static class SerializedFields
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Serialized instance fields of t and its bases (not the engine's own base classes): public or
        /// [SerializeField], not readonly, not [NonSerialized]; on stand-in types also auto-property backing fields.
        /// </summary>
        internal static FieldInfo[] Fields(Type t)
        {
            if (s_fields.TryGetValue(t, out FieldInfo[] found))
            {
                return found;
            }
            var list = new List<FieldInfo>();
            for (Type k = t; k != null && k != typeof(object) && !IsEngineBase(k); k = k.BaseType)
            {
                bool stub = k.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in k.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    bool backing = stub && f.IsDefined(typeof(CompilerGeneratedAttribute), false) && f.Name.EndsWith(">k__BackingField");
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || backing)
                    {
                        list.Add(f);
                    }
                }
            }
            found = list.ToArray();
            s_fields[t] = found;
            return found;
        }

        private static bool IsEngineBase(Type k)
        {
            return k == typeof(Object) || k == typeof(Component) || k == typeof(Behaviour) || k == typeof(MonoBehaviour)
                || k == typeof(ScriptableObject) || k == typeof(Transform) || k == typeof(RectTransform);
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
        }

        /// <summary>A plain class that Unity serializes by value ([Serializable], not a System collection or Object).</summary>
        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string)
                && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null;
        }

        internal static object New(Type t)
        {
            return Activator.CreateInstance(t, true);
        }

        /// <summary>Makes an empty array or List of the field's type.</summary>
        internal static object EmptyCollection(Type t)
        {
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            return IsList(t) ? New(t) : null;
        }

        /// <summary>Copies serialized fields from src to dst, pointing Object references through map (others shared).</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                if (TryCopy(f.GetValue(src), map, depth, out object copy))
                {
                    f.SetValue(dst, copy);
                }
            }
        }

        /// <summary>The copy Unity's serializer would make of v; false for what it does not serialize (left as constructed).</summary>
        private static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = v;
            // Any struct is copied whole, with all its fields. Unity keeps only a [Serializable]
            // struct, copies only its serialized fields, and leaves any other struct at its
            // default.
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return true;
            }
            if (v is Object o)
            {
                copy = map.TryGetValue(o, out Object c) ? c : o;
                return true;
            }
            Type t = v.GetType();
            // Nested collections such as a List of Lists or a jagged array are copied here,
            // whereas Unity's serializer drops them.
            if (t.IsArray || IsList(t))
            {
                Type et = ElementType(t);
                if (typeof(Delegate).IsAssignableFrom(et))
                {
                    return false;
                }
                var items = new List<object>();
                foreach (object item in (IEnumerable)v)
                {
                    if (TryCopy(item, map, depth + 1, out object ic))
                    {
                        items.Add(ic);
                    }
                }
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        a.SetValue(items[i], i);
                    }
                    copy = a;
                    return true;
                }
                var l = (IList)New(t);
                foreach (object item in items)
                {
                    l.Add(item);
                }
                copy = l;
                return true;
            }
            if (IsSerializableClass(t) && depth < 10)
            {
                copy = New(t);
                CopyFields(v, copy, map, depth + 1);
                return true;
            }
            return false;
        }
    }
}
