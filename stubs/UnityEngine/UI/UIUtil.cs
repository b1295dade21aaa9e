// Stand-in for Unity: shared helpers of the UI stand-in (component lookup, canvas groups, screen points on rects).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Lookups that never add a component (the placeholder rule of GetComponent&lt;T&gt; must not
    /// fire here), CanvasGroup rules, and screen-to-rect mapping.
    /// </summary>
    internal static class UIUtil
    {
        internal static IEnumerable<T> All<T>(GameObject go) where T : class
        {
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is T t) yield return t;
            }
        }

        internal static T First<T>(GameObject go) where T : class
        {
            foreach (var t in All<T>(go)) return t;
            return null;
        }

        /// <summary>Behaviours must be enabled and on an active object, as Unity sends events.</summary>
        internal static bool Usable(object handler)
        {
            var c = handler as Component;
            if (c == null || !c.gameObject.activeInHierarchy) return false;
            return !(c is Behaviour b) || b.enabled;
        }

        /// <summary>False when an enabled CanvasGroup on this object or above (up to one that ignores its parents) says so.</summary>
        internal static bool Groups(Transform t, Func<CanvasGroup, bool> allows)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in All<CanvasGroup>(t.gameObject))
                {
                    if (!g.enabled) continue;
                    if (!allows(g)) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }

        internal static Canvas CanvasOf(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (var c in All<Canvas>(t.gameObject))
                {
                    if (c.enabled) return c;
                }
            }
            return null;
        }

        /// <summary>The camera that maps screen to canvas points; null means screen points are world points.</summary>
        internal static Camera EventCamera(Canvas canvas)
        {
            if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay) return null;
            if (canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == null) return null;
            return canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
        }

        internal static Vector3 ScreenToWorld(Vector2 screen, Camera cam)
        {
            if (cam == null) return new Vector3(screen.x, screen.y, 0);
            return cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0));
        }

        /// <summary>Whether the world point falls inside the transform's rect.</summary>
        internal static bool Contains(Transform t, Vector3 world)
        {
            var rt = t as RectTransform;
            if (rt == null) return false;
            var local = rt.InverseTransformPoint(world);
            var r = rt.rect;
            return local.x >= r.x && local.x < r.x + r.width && local.y >= r.y && local.y < r.y + r.height;
        }
    }
}
