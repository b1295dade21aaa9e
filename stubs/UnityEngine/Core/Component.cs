// Stand-in for Unity: UnityEngine.Component and UnityEngine.Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?.transform;

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return _gameObject.CompareTag(tag);
        }

        /// <summary>Calls Awake the first time the component is on an object active in the hierarchy.</summary>
        internal void AwakeIfNeeded()
        {
            if (_awoken || _destroyed || _gameObject.IsPrefab)
            {
                return;
            }
            _awoken = true;
            Lifecycle.Call(this, "Awake");
        }

        internal void DestroyComponent()
        {
            // A Transform is silently kept here; Unity also refuses to remove it but logs an
            // error.
            if (this is Transform)
            {
                return;
            }
            if (this is Behaviour b)
            {
                b._enabled = false;
                b.RefreshEnabledState();
            }
            if (this is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                mb.CancelInvoke();
            }
            if (_awoken)
            {
                Lifecycle.Call(this, "OnDestroy");
            }
            _gameObject._components.Remove(this);
            _destroyed = true;
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            return _gameObject.TryGetComponent(out component);
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public void GetComponents<T>(List<T> results)
        {
            _gameObject.GetComponents(results);
        }

        public Component[] GetComponents(Type type)
        {
            return _gameObject.GetComponents(type);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return _gameObject.GetComponentInChildren(type, includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            _gameObject.GetComponentsInChildren(includeInactive, results);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentInParent<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal static readonly List<Behaviour> s_all = new List<Behaviour>();

        internal bool _enabled = true;
        internal bool _onEnableCalled;
        internal bool _started;
        private Action _update;
        private Action _lateUpdate;
        private bool _messagesLooked;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                RefreshEnabledState();
            }
        }

        public bool isActiveAndEnabled => _enabled && _onEnableCalled;

        /// <summary>Calls OnEnable or OnDisable when enabled-and-active changed since the last call.</summary>
        internal void RefreshEnabledState()
        {
            bool should = _enabled && _awoken && !_destroyed && _gameObject.activeInHierarchy;
            if (should == _onEnableCalled)
            {
                return;
            }
            _onEnableCalled = should;
            Lifecycle.Call(this, should ? "OnEnable" : "OnDisable");
        }

        /// <summary>Whether Start/Update run now: alive, awoken, enabled and active.</summary>
        internal bool Runs => !_destroyed && _onEnableCalled;

        internal void LookUpMessages()
        {
            if (_messagesLooked)
            {
                return;
            }
            _messagesLooked = true;
            _update = Lifecycle.MakeAction(this, "Update");
            _lateUpdate = Lifecycle.MakeAction(this, "LateUpdate");
        }

        internal void RunStart()
        {
            _started = true;
            object r = Lifecycle.Call(this, "Start");
            if (r is System.Collections.IEnumerator e && this is MonoBehaviour mb)
            {
                mb.StartCoroutine(e);
            }
        }

        internal void RunUpdate()
        {
            LookUpMessages();
            if (_update != null)
            {
                Lifecycle.Run(_update);
            }
        }

        internal void RunLateUpdate()
        {
            LookUpMessages();
            if (_lateUpdate != null)
            {
                Lifecycle.Run(_lateUpdate);
            }
        }
    }
}
