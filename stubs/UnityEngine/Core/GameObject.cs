// Stand-in for Unity: UnityEngine.GameObject (components, activation, Find, placeholders).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();

        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal SceneData _scene;
        private string _tag = "Untagged";

        /// <summary>Set on blank objects made for missing scene and prefab content.</summary>
        internal bool IsPlaceholder;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, SceneManager.ActiveData)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, components.Any(t => typeof(RectTransform).IsAssignableFrom(t)), SceneManager.ActiveData)
        {
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool rect, SceneData scene)
        {
            this.name = name;
            _scene = scene;
            Transform tr = rect ? new RectTransform() : new Transform();
            tr._gameObject = this;
            _components.Add(tr);
            s_all.Add(this);
        }

        /// <summary>Every GameObject not destroyed and in a scene (prefab templates are not).</summary>
        internal static IEnumerable<GameObject> AllLive
        {
            get
            {
                for (int i = 0; i < s_all.Count; i++)
                {
                    GameObject go = s_all[i];
                    if (!go._destroyed && !go.IsPrefab)
                    {
                        yield return go;
                    }
                }
            }
        }

        /// <summary>A blank placeholder object in the active scene (or under parent).</summary>
        internal static GameObject CreatePlaceholder(string name, Transform parent = null)
        {
            bool rect = parent is RectTransform;
            var go = new GameObject(name, rect, parent != null ? parent.gameObject._scene : SceneManager.ActiveData);
            go.IsPlaceholder = true;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        /// <summary>A blank placeholder prefab: a template outside every scene (no lifecycle, not found by Find).</summary>
        internal static GameObject CreatePlaceholderPrefab(string name)
        {
            var go = new GameObject(name, false, null);
            go.IsPlaceholder = true;
            return go;
        }

        internal GameObject Root
        {
            get
            {
                Transform t = transform;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t.gameObject;
            }
        }

        /// <summary>True for prefab templates, which are in no scene.</summary>
        internal bool IsPrefab => Root._scene == null;

        public Transform transform => (Transform)_components[0];

        public GameObject gameObject => this;

        public Scene scene => new Scene(Root._scene);

        public string tag
        {
            get { return _tag; }
            // Any string is stored here, while Unity throws a UnityException when the tag is not
            // defined in the project's tag list.
            set { _tag = value; }
        }

        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string tag)
        {
            // The tag is compared as a plain string, so an undefined tag simply gives false; Unity
            // also logs an error that the tag is not defined.
            return _tag == tag;
        }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf || _destroyed)
                {
                    return false;
                }
                Transform p = transform._parent;
                return p != null ? p.gameObject.activeInHierarchy : _scene != null;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed)
            {
                return;
            }
            _activeSelf = value;
            RefreshActiveState();
        }

        /// <summary>Runs Awake/OnEnable/OnDisable through this subtree as its active-in-hierarchy state changed.</summary>
        internal void RefreshActiveState()
        {
            bool active = activeInHierarchy;
            foreach (Component c in _components.ToArray())
            {
                if (c._destroyed || c.gameObject != this)
                {
                    continue;
                }
                if (active && activeInHierarchy)
                {
                    c.AwakeIfNeeded();
                }
                if (c is Behaviour b)
                {
                    b.RefreshEnabledState();
                }
                if (!active && c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in transform._children.ToArray())
            {
                if (child.gameObject._activeSelf && !child._destroyed)
                {
                    child.gameObject.RefreshActiveState();
                }
            }
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent asking for invalid type " + type.Name);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && FindComponent(req) == null)
                    {
                        AddComponent(req);
                    }
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform))
                {
                    transform.BecomeRect();
                }
                return transform;
            }
            // There is no [DisallowMultipleComponent] check, so every call adds a new component;
            // Unity refuses a second component of such a type and returns null.
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            if (c is Behaviour b)
            {
                Behaviour.s_all.Add(b);
            }
            if (IsPlaceholder)
            {
                Placeholders.Fill(c);
            }
            if (activeInHierarchy)
            {
                c.AwakeIfNeeded();
                if (c is Behaviour b2 && !c._destroyed)
                {
                    b2.RefreshEnabledState();
                }
            }
            return c;
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>Whether a placeholder should answer a missing component of this type by adding it.</summary>
        private bool AddsMissing(Type type)
        {
            return IsPlaceholder && !_destroyed && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            // Unity returns null for a missing component. On a placeholder that is not destroyed,
            // this code adds a concrete Component type instead and returns the new component, and
            // GetComponentInChildren does the same. For example, GetComponent<Rigidbody>() on a
            // blank placeholder creates a Rigidbody.
            if (c == null && AddsMissing(type))
            {
                c = AddComponent(type);
            }
            return c;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = (T)(object)FindComponent(typeof(T));
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents(typeof(T)).Cast<T>());
        }

        public Component[] GetComponents(Type type)
        {
            return _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            Component c = InChildren(type, includeInactive).FirstOrDefault();
            if (c == null && AddsMissing(type))
            {
                c = AddComponent(type);
            }
            return c;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(InChildren(typeof(T), includeInactive).Cast<T>());
        }

        internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !IsPrefab)
            {
                yield break;
            }
            foreach (Component c in GetComponents(type))
            {
                yield return c;
            }
            foreach (Transform child in transform._children.ToArray())
            {
                if (includeInactive || child.gameObject._activeSelf)
                {
                    foreach (Component c in child.gameObject.InChildren(type, includeInactive))
                    {
                        yield return c;
                    }
                }
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return (T)(object)InParent(typeof(T), includeInactive).FirstOrDefault();
        }

        internal IEnumerable<Component> InParent(Type type, bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t._parent)
            {
                GameObject go = t.gameObject;
                if (!includeInactive && !go.activeInHierarchy && !go.IsPrefab)
                {
                    continue;
                }
                foreach (Component c in go.GetComponents(type))
                {
                    yield return c;
                }
            }
        }

        // ---- Messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        /// <summary>Calls methodName (no parameter or one) on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Message(methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>Calls methodName on each MonoBehaviour of this active object that has it; true if any had it.</summary>
        internal bool Message(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                if (!(c is MonoBehaviour) || c._destroyed)
                {
                    continue;
                }
                var m = Lifecycle.Find(c.GetType(), methodName, -1);
                if (m == null)
                {
                    continue;
                }
                received = true;
                Lifecycle.Invoke(m, c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            return received;
        }

        // ---- Find ----

        /// <summary>Finds an active object by name or path ('/' separated); in a placeholder scene makes the missing path.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            bool fromRoot = name.StartsWith("/");
            foreach (GameObject go in AllLive.ToList())
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (fromRoot && go.transform._parent != null))
                {
                    continue;
                }
                if (parts.Length == 1)
                {
                    return go;
                }
                Transform t = go.transform.FindExisting(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            // Unity returns null when no active object matches. Here, when the active scene is a
            // placeholder scene, the missing root and each missing path segment are made as
            // placeholder objects. For example, "A/B" with only A present creates B under A and
            // returns B.
            SceneData active = SceneManager.ActiveData;
            if (active == null || !active.isPlaceholder)
            {
                return null;
            }
            GameObject root = AllLive.FirstOrDefault(g => g.transform._parent == null && g._scene == active && g.name == parts[0])
                ?? CreatePlaceholder(parts[0]);
            Transform cur = root.transform;
            for (int i = 1; i < parts.Length; i++)
            {
                cur = cur.FindExisting(parts[i]) ?? CreatePlaceholder(parts[i], cur).transform;
            }
            return cur.gameObject;
        }

        // ---- Destruction ----

        /// <summary>Destroys this object, its components and children now (OnDisable, OnDestroy, detached from its parent).</summary>
        internal void DestroyHierarchy()
        {
            if (_destroyed)
            {
                return;
            }
            Teardown();
            Transform p = transform._parent;
            if (p != null)
            {
                p._children.Remove(transform);
                transform._parent = null;
            }
        }

        private void Teardown()
        {
            if (_destroyed)
            {
                return;
            }
            _activeSelf = false;
            foreach (Component c in _components.ToArray())
            {
                if (c is Behaviour b)
                {
                    b.RefreshEnabledState();
                }
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    mb.CancelInvoke();
                }
            }
            foreach (Transform child in transform._children.ToArray())
            {
                child.gameObject.Teardown();
            }
            // As in Unity, every OnDestroy still finds its object's other components.
            foreach (Component c in _components.ToArray())
            {
                if (c._awoken)
                {
                    Lifecycle.Call(c, "OnDestroy");
                }
            }
            foreach (Component c in _components.ToArray())
            {
                c._destroyed = true;
            }
            _destroyed = true;
        }
    }
}
