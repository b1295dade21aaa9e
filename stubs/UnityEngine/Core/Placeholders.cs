// Stand-in for Unity: blank placeholders for the scene, prefab and asset content that is not shipped.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        private static readonly List<Type> s_filling = new List<Type>();
        private const int MaxDepth = 8;

        /// <summary>A blank asset of a non-Component Object type (ScriptableObjects via CreateInstance).</summary>
        internal static Object BlankAsset(Type t)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                return ScriptableObject.CreateInstance(t);
            }
            if (t == typeof(GameObject))
            {
                return GameObject.CreatePlaceholderPrefab("GameObject");
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                throw new ArgumentException("A component is not an asset: " + t.Name);
            }
            return (Object)Activator.CreateInstance(t, true);
        }

        /// <summary>
        /// Fills the null serialized fields of a component added on a placeholder, as the missing scene or
        /// prefab would: components get a child holding one, GameObjects a blank child, assets a blank asset,
        /// arrays and lists become empty, strings "" and [Serializable] classes an instance.
        /// </summary>
        internal static void Fill(Component c)
        {
            if (s_filling.Count >= MaxDepth)
            {
                EmptyCollections(c);
                return;
            }
            s_filling.Add(c.GetType());
            try
            {
                FillObject(c, c, 0);
            }
            finally
            {
                s_filling.RemoveAt(s_filling.Count - 1);
            }
        }

        private static void FillObject(object target, Component owner, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Fields(target.GetType()))
            {
                if (f.GetValue(target) != null)
                {
                    continue;
                }
                string name = f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;
                object v = Make(f.FieldType, name, owner, depth);
                if (v != null)
                {
                    f.SetValue(target, v);
                }
            }
        }

        private static object Make(Type t, string name, Component owner, int depth)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray || SerializedFields.IsList(t))
            {
                return SerializedFields.EmptyCollection(t);
            }
            if (t.IsAbstract || t.IsInterface)
            {
                return null;
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (s_filling.Contains(t))
                {
                    return null;
                }
                // A reference to a component (not a Transform) that the object or one above it holds is that one
                // (this also stops a component whose own start adds the referrer from nesting anew).
                for (Transform up = owner.transform; up != null && !typeof(Transform).IsAssignableFrom(t); up = up.parent)
                {
                    Component held = up.gameObject.FindComponent(t);
                    if (held != null)
                    {
                        return held;
                    }
                }
                GameObject child = GameObject.CreatePlaceholder(name, owner.transform);
                Component made = child.AddComponent(t);
                // A UI element's parent in a scene is a UI object (RectTransform) too.
                if (child.transform is RectTransform && !(owner.transform is RectTransform))
                {
                    owner.gameObject.AddComponent<RectTransform>();
                }
                return made;
            }
            if (t == typeof(GameObject))
            {
                return GameObject.CreatePlaceholder(name, owner.transform);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return BlankAsset(t);
            }
            if (SerializedFields.IsSerializableClass(t) && depth < MaxDepth)
            {
                object v = SerializedFields.New(t);
                FillObject(v, owner, depth + 1);
                return v;
            }
            return null;
        }

        /// <summary>Null serialized arrays and lists become empty and strings "" (ScriptableObject defaults).</summary>
        internal static void EmptyCollections(object target)
        {
            foreach (FieldInfo f in SerializedFields.Fields(target.GetType()))
            {
                if (f.GetValue(target) != null)
                {
                    continue;
                }
                if (f.FieldType == typeof(string))
                {
                    f.SetValue(target, "");
                }
                else if (f.FieldType.IsArray || SerializedFields.IsList(f.FieldType))
                {
                    f.SetValue(target, SerializedFields.EmptyCollection(f.FieldType));
                }
            }
        }
    }
}
