// Stand-in for Unity: UnityEngine.EventSystems.EventSystem (raycasts against UI graphics, pointer events).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The first enabled EventSystem is current; a scene without one gets one on first use, as
    /// the scene would hold. Click is the stand-in's way for a host or test to click an object;
    /// mouse presses (Input) reach objects through Update, as the scene's input module does.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();
        private GameObject _hovered;
        private readonly PointerEventData[] _presses = new PointerEventData[3];

        public static EventSystem current
        {
            get
            {
                _systems.RemoveAll(s => s == null);
                if (_systems.Count == 0) new GameObject("EventSystem").AddComponent<EventSystem>();
                return _systems.Count > 0 ? _systems[0] : null;
            }
            set
            {
                if (value == null) return;
                _systems.Remove(value);
                _systems.Insert(0, value);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!_systems.Contains(this)) _systems.Add(this);
        }

        protected override void OnDisable()
        {
            _systems.Remove(this);
            base.OnDisable();
        }

        /// <summary>Whether a raycast-target graphic lies under the mouse.</summary>
        public bool IsPointerOverGameObject()
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, results);
            return results.Count > 0;
        }

        /// <summary>
        /// Every active raycast-target Graphic whose rect holds the pointer position, topmost
        /// first: higher canvas sortingOrder, then later in hierarchy (drawn later) first.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<(Graphic graphic, int depth, int sorting, Vector3 world)>();
            int depth = 0;
            var roots = new List<GameObject>();
            foreach (var go in GameObject.AllLive)
            {
                if (go.transform.parent == null) roots.Add(go);
            }
            foreach (var root in roots) Collect(root.transform, eventData.position, hits, ref depth);
            hits.Sort((a, b) => a.sorting != b.sorting ? b.sorting.CompareTo(a.sorting) : b.depth.CompareTo(a.depth));
            for (int i = 0; i < hits.Count; i++)
            {
                raycastResults.Add(new RaycastResult
                {
                    gameObject = hits[i].graphic.gameObject, index = i, depth = hits[i].depth,
                    sortingOrder = hits[i].sorting, screenPosition = eventData.position, worldPosition = hits[i].world
                });
            }
        }

        private static void Collect(Transform t, Vector2 screen, List<(Graphic, int, int, Vector3)> hits, ref int depth)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (var g in UIUtil.All<Graphic>(t.gameObject))
            {
                depth++;
                if (g.RaycastHit(screen, out var world))
                {
                    var canvas = g.canvas;
                    hits.Add((g, depth, canvas != null ? canvas.sortingOrder : 0, world));
                }
            }
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), screen, hits, ref depth);
        }

        /// <summary>Stand-in entry point: a left click on target (see the overload).</summary>
        public static void Click(GameObject target)
        {
            Click(target, PointerEventData.InputButton.Left);
        }

        /// <summary>
        /// Stand-in entry point: the pointer moves onto target (its pivot's screen point) and
        /// presses and releases the button there, as Unity's input module does: exit/enter along
        /// the hierarchy, pointer down to the first object up the hierarchy that handles it, up to
        /// the pressed object, click when the press and release handler agree. Only active,
        /// enabled behaviours receive events. Nothing happens when the target is inactive, when
        /// all its graphics ignore raycasts, or when a parent CanvasGroup blocks raycasts.
        /// Selectables check interactable themselves. Right button: pointerId -2.
        /// </summary>
        public static void Click(GameObject target, PointerEventData.InputButton button)
        {
            if (target == null || !target.activeInHierarchy || !Reachable(target)) return;
            var es = current;
            var world = target.transform.position;
            var cam = UIUtil.EventCamera(UIUtil.CanvasOf(target.transform));
            Vector2 screen = cam != null ? cam.WorldToScreenPoint(world) : world;
            var data = new PointerEventData(es)
            {
                button = button,
                pointerId = -1 - (int)button,
                position = screen,
                pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = screen, worldPosition = world }
            };
            es.MoveTo(target, data);
            Press(target, data);
            Release(target, data);
        }

        /// <summary>
        /// The input module's mouse part, run by the scene's EventSystem each frame as Unity's is:
        /// a button going down presses the topmost raycast target under the mouse, going up
        /// releases that press over what is under the mouse then (a click when it is the same
        /// click handler).
        /// </summary>
        private void Update()
        {
            for (int b = 0; b < _presses.Length; b++)
            {
                if (Input.GetMouseButtonDown(b))
                {
                    var data = new PointerEventData(this) { button = (PointerEventData.InputButton)b, pointerId = -1 - b, position = Input.mousePosition };
                    var target = Raycast(data);
                    if (target != null) MoveTo(target, data);
                    Press(target, data);
                    _presses[b] = data;
                }
                if (Input.GetMouseButtonUp(b) && _presses[b] != null)
                {
                    var data = _presses[b];
                    _presses[b] = null;
                    data.position = Input.mousePosition;
                    Release(Raycast(data), data);
                }
            }
        }

        /// <summary>The topmost raycast target at the pointer, kept as its current raycast.</summary>
        private GameObject Raycast(PointerEventData data)
        {
            var results = new List<RaycastResult>();
            RaycastAll(data, results);
            data.pointerCurrentRaycast = results.Count > 0 ? results[0] : default(RaycastResult);
            return data.pointerCurrentRaycast.gameObject;
        }

        /// <summary>Pointer down to the first object up from target that handles it; else its click handler is pressed.</summary>
        private static void Press(GameObject target, PointerEventData data)
        {
            data.eligibleForClick = true;
            data.clickCount = 1;
            data.clickTime = Time.unscaledTime;
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            data.rawPointerPress = target;
            var pressed = target != null ? ExecuteHierarchy<IPointerDownHandler>(target, data, h => h.OnPointerDown(data)) : null;
            if (pressed == null && target != null) pressed = GetEventHandler<IPointerClickHandler>(target);
            data.pointerPress = pressed;
        }

        /// <summary>Pointer up to the pressed object, and a click when the release is over its click handler.</summary>
        private static void Release(GameObject over, PointerEventData data)
        {
            var pressed = data.pointerPress;
            if (pressed != null)
            {
                Execute<IPointerUpHandler>(pressed, data, h => h.OnPointerUp(data));
                if (over != null && pressed == GetEventHandler<IPointerClickHandler>(over) && data.eligibleForClick)
                {
                    Execute<IPointerClickHandler>(pressed, data, h => h.OnPointerClick(data));
                }
            }
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
        }

        private static bool Reachable(GameObject target)
        {
            if (!UIUtil.Groups(target.transform, g => g.blocksRaycasts)) return false;
            bool any = false;
            foreach (var g in UIUtil.All<Graphic>(target))
            {
                any = true;
                if (g.IsActive() && g.raycastTarget) return true;
            }
            return !any;
        }

        /// <summary>Exit on the old hovered objects and enter on the new ones below their common ancestor.</summary>
        private void MoveTo(GameObject target, PointerEventData data)
        {
            var old = _hovered != null ? _hovered : null;
            if (old == target) return;
            var newChain = new List<GameObject>();
            for (var t = target.transform; t != null; t = t.parent) newChain.Add(t.gameObject);
            for (var t = old != null ? old.transform : null; t != null && !newChain.Contains(t.gameObject); t = t.parent)
            {
                Execute<IPointerExitHandler>(t.gameObject, data, h => h.OnPointerExit(data));
            }
            var oldChain = new List<GameObject>();
            for (var t = old != null ? old.transform : null; t != null; t = t.parent) oldChain.Add(t.gameObject);
            data.pointerEnter = target;
            _hovered = target;
            foreach (var go in newChain)
            {
                if (oldChain.Contains(go)) break;
                Execute<IPointerEnterHandler>(go, data, h => h.OnPointerEnter(data));
            }
        }

        /// <summary>Sends to each usable handler on go; a throwing handler is logged, as Unity does.</summary>
        private static bool Execute<T>(GameObject go, PointerEventData data, Action<T> send) where T : class, IEventSystemHandler
        {
            var handlers = new List<T>();
            foreach (var h in UIUtil.All<T>(go))
            {
                if (UIUtil.Usable(h)) handlers.Add(h);
            }
            foreach (var h in handlers)
            {
                try
                {
                    send(h);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, PointerEventData data, Action<T> send) where T : class, IEventSystemHandler
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, data, send)) return t.gameObject;
            }
            return null;
        }

        private static GameObject GetEventHandler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                foreach (var h in UIUtil.All<T>(t.gameObject))
                {
                    if (UIUtil.Usable(h)) return t.gameObject;
                }
            }
            return null;
        }
    }
}
