using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace EVLARO.Core
{
    /// <summary>
    /// List views made of a parent's children: child 0 is the template, missing children are
    /// copies of it, and children past the count are deactivated.
    /// </summary>
    public static class TransformHelper
    {
        public static RectTransform AsRT(this Transform transform)
        {
            return transform as RectTransform;
        }

        /// <summary>
        /// Shows count children and calls action(index, child) for each; hides the rest.
        /// </summary>
        public static void Foreach(this Transform parent, int count, Action<int, Transform> action)
        {
            for (int i = 0; i < count; i++)
            {
                Transform child = childAt(parent, i);
                child.gameObject.SetActive(true);
                action?.Invoke(i, child);
            }
            for (int i = count; i < parent.childCount; i++)
            {
                parent.GetChild(i).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Calls action(index, child) for every child, changing nothing else.
        /// </summary>
        public static void Foreach(this Transform parent, Action<int, Transform> action)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                action(i, parent.GetChild(i));
            }
        }

        /// <summary>
        /// One shown child per data item, calling action(child, item).
        /// </summary>
        public static void Foreach<D>(this Transform parent, IList<D> datas, Action<Transform, D> action)
        {
            int count = datas == null ? 0 : datas.Count;
            Foreach(parent, count, (i, child) => action?.Invoke(child, datas[i]));
        }

        /// <summary>
        /// A child picked uniformly with UnityEngine.Random; the parent must have children.
        /// </summary>
        public static Transform RandomChild(this Transform parent)
        {
            return parent.GetChild(UnityEngine.Random.Range(0, parent.childCount));
        }

        /// <summary>
        /// As Foreach, passing each shown child's T.
        /// </summary>
        public static void Foreach<T>(this Transform parent, int count, Action<int, T> action) where T : Component
        {
            Foreach(parent, count, (i, child) => action?.Invoke(i, child.GetComponent<T>()));
        }

        /// <summary>
        /// One shown child per data item, calling action(child's T, item).
        /// </summary>
        public static void Foreach<T, D>(this Transform parent, IList<D> datas, Action<T, D> action) where T : Component
        {
            int count = datas == null ? 0 : datas.Count;
            Foreach(parent, count, (i, child) => action?.Invoke(child.GetComponent<T>(), datas[i]));
        }

        /// <summary>
        /// The T of child index, made as a copy of child 0 when the parent has fewer children.
        /// The child's active state is left as it is.
        /// </summary>
        public static T GetOrCreateChild<T>(Transform parent, int index) where T : Component
        {
            return childAt(parent, index).GetComponent<T>();
        }

        /// <summary>
        /// The names from the root down, joined by '/'.
        /// </summary>
        public static string FullPath(this Transform transform)
        {
            StringBuilder path = new StringBuilder(transform.name);
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                path.Insert(0, t.name + "/");
            }
            return path.ToString();
        }

        private static Transform childAt(Transform parent, int index)
        {
            while (parent.childCount <= index)
            {
                Transform template = parent.GetChild(0);
                Transform copy = UnityEngine.Object.Instantiate(template.gameObject, parent).transform;
                copy.name = template.name;
            }
            return parent.GetChild(index);
        }
    }
}
