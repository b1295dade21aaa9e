// Stand-in for Unity: Object.Instantiate (copies a hierarchy and its serialized fields).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                return original.CloneAsset();
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            GameObject root = CopyTree(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            foreach ((Component from, Component to) in pairs)
            {
                SerializedFields.CopyFields(from, to, map, 0);
            }

            // Placed while inactive so that no lifecycle runs before every field is in place.
            root._activeSelf = false;
            Transform rt = root.transform;
            if (parent != null)
            {
                rt.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            else if (parent == null || worldPositionStays)
            {
                rt.position = src.transform.position;
                rt.rotation = src.transform.rotation;
            }
            root._activeSelf = src._activeSelf;
            if (root.activeInHierarchy)
            {
                root.RefreshActiveState();
            }
            return original is GameObject ? root : map[original];
        }

        private static GameObject CopyTree(GameObject src, GameObject parentCopy, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            Transform st = src.transform;
            var go = new GameObject(src.name, st is RectTransform, SceneManager.ActiveData);
            go._activeSelf = src._activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            go.IsPlaceholder = src.IsPlaceholder;
            Transform t = go.transform;
            t._localPosition = st._localPosition;
            t._localRotation = st._localRotation;
            t._localScale = st._localScale;
            if (st is RectTransform srt)
            {
                ((RectTransform)t).CopyLayoutFrom(srt);
            }
            if (parentCopy != null)
            {
                t._parent = parentCopy.transform;
                parentCopy.transform._children.Add(t);
            }
            map[src] = go;
            map[st] = t;
            foreach (Component c in src._components)
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = go;
                go._components.Add(copy);
                if (copy is Behaviour b)
                {
                    b._enabled = ((Behaviour)c)._enabled;
                    Behaviour.s_all.Add(b);
                }
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in st._children)
            {
                if (!child._destroyed)
                {
                    CopyTree(child.gameObject, go, map, pairs);
                }
            }
            return go;
        }
    }
}
