// Stands in for the Unity engine's GameObject and Component: activation, components
// (AddComponent honouring [RequireComponent], GetComponent*), tags, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal Transform _transform;
        [NonSerialized] internal bool _active = true;
        [NonSerialized] internal bool _inScene;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        /// <summary>A new active object in the scene (or, while the engine builds a prefab or a clone, outside it).</summary>
        public GameObject(string name, params Type[] components)
        {
            _name = name ?? "";
            _transform = (Transform)CreateComponent(typeof(Transform));
            if (Engine.building == 0) Engine.EnterScene(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// This setter takes any string. Unity throws when a tag that is not defined in its tag
        /// manager is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return _active; } }

        /// <summary>Active itself and all its parents (and not destroyed).</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                    if (!t._gameObject._active || t._gameObject._destroyed) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_active == value || _destroyed) return;
            bool was = activeInHierarchy;
            _active = value;
            if (_inScene && was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        /// <summary>
        /// Here a tag that was never defined simply compares false. Unity reports that such a tag
        /// is not defined.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        static readonly HashSet<Type> adding = new HashSet<Type>();

        /// <summary>Adds the component (first the ones its [RequireComponent] asks for); in an active scene object
        /// it gets Awake and OnEnable at once and Start before its first Update.</summary>
        public Component AddComponent(Type type)
        {
            // Two components that require each other: the one being added already counts.
            adding.Add(type);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!adding.Contains(rc.m_Type0) && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            adding.Remove(type);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(_transform)) ReplaceTransform(type);
                return _transform;
            }
            var c = CreateComponent(type);
            Engine.FillDefaults(c, false);
            if (_inScene)
            {
                Engine.Register(c);
                if (c is Behaviour b && activeInHierarchy) Engine.Activate(b);
            }
            return c;
        }

        internal Component CreateComponent(Type type)
        {
            Engine.ctorOwner = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException; }
            finally { Engine.ctorOwner = null; }
            c._gameObject = this;
            _components.Add(c);
            return c;
        }

        /// <summary>Swaps the Transform for a RectTransform keeping place, values and children.</summary>
        internal void ReplaceTransform(Type type)
        {
            var old = _transform;
            var t = (Transform)CreateComponent(type);
            _components.Remove(t);
            _components[_components.IndexOf(old)] = t;
            t._localPosition = old._localPosition; t._localRotation = old._localRotation; t._localScale = old._localScale;
            t._parent = old._parent;
            if (t._parent != null) t._parent._children[t._parent._children.IndexOf(old)] = t;
            t._children.AddRange(old._children);
            foreach (var ch in t._children) ch._parent = t;
            old._destroyed = true;
            _transform = t;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components) if (c is T t && !c._destroyed) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components) if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in _components) if (c is T t && !c._destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            if (activeInHierarchy)
            {
                T t = GetComponent<T>();
                if (t != null) return t;
            }
            foreach (var ch in _transform._children)
            {
                T t = ch._gameObject.GetComponentInChildren<T>();
                if (t != null) return t;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform p = _transform; p != null; p = p._parent)
            {
                if (!p._gameObject.activeInHierarchy) continue;
                T t = p._gameObject.GetComponent<T>();
                if (t != null) return t;
            }
            return default;
        }

        /// <summary>The first active scene object of that name (the most recently created first).</summary>
        public static GameObject Find(string name) { return Engine.FindActive(name); }

        /// <summary>Calls the method of that name (with no or one argument) on every script of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (var c in _components.ToArray())
            {
                if (!(c is MonoBehaviour) || c._destroyed) continue;
                var m = Engine.FindMethod(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                Engine.Call(c, m, Engine.Args(m, value));
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public Component() { _gameObject = Engine.ctorOwner; }

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject?._transform; } }
        public bool CompareTag(string t) { return _gameObject.CompareTag(t); }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
    }
}
