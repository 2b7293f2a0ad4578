// Stand-in for UnityEngine.GameObject (the Unity engine is not part of this project): a named node with
// components, active state and a transform tree; live objects take part in the player loop.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _dontDestroyOnLoad;

        /// <summary>
        /// Any int is accepted as a layer here, unlike Unity, which only allows layers 0 to 31 and
        /// logs an error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _isAsset = Player.BuildingAsset;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Transform t = rect ? new RectTransform() : new Transform();
            t._gameObject = this;
            _components.Add(t);
            Player.Register(this);
            if (components != null)
                foreach (Type c in components)
                    if (c != typeof(Transform) && c != typeof(RectTransform)) AddComponent(c);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)_components[0]; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (_isAsset || _destroyed || !_activeSelf) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        /// <summary>Unity's old name: reads activeSelf, sets the object active.</summary>
        public bool active { get { return _activeSelf; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Player.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform) return transform;
                RectTransform rt = new RectTransform();
                rt.TakeOver(transform);
                _components[0] = rt;
                return rt;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            Player.Refresh(this);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in _components)
                if (!c._destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { List<T> l = new List<T>(); Collect(this, typeof(T), l, false, true); return l.ToArray(); }
        public Component[] GetComponents(Type type) { List<Component> l = new List<Component>(); Collect(this, type, l, false, true); return l.ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            List<Component> l = new List<Component>();
            Collect(this, type, l, true, includeInactive);
            return l.Count > 0 ? l[0] : null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { List<T> l = new List<T>(); Collect(this, typeof(T), l, true, includeInactive); return l.ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); Collect(this, typeof(T), result, true, includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { List<Component> l = new List<Component>(); Collect(this, type, l, true, includeInactive); return l.ToArray(); }

        public T GetComponentInParent<T>(bool includeInactive = false) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy || _isAsset)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if (c != null) return c;
                }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> l = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy || _isAsset) Collect(t.gameObject, typeof(T), l, false, true);
            return l.ToArray();
        }

        internal static void Collect<T>(GameObject go, Type type, List<T> into, bool recurse, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy && !go._isAsset) return;
            foreach (Component c in go._components.ToArray())
                if (!c._destroyed && type.IsInstanceOfType(c)) into.Add((T)(object)c);
            if (!recurse) return;
            foreach (Transform child in go.transform._children.ToArray())
                Collect(child.gameObject, type, into, true, includeInactive);
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Player.SendMessage(this, methodName, value, options, false);
        }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Player.SendMessage(this, methodName, parameter, options, true);
        }

        /// <summary>Finds an active GameObject by name, or by path ("A/B/C") from a root object.</summary>
        public static GameObject Find(string name) { return Player.Find(name); }
    }
}
