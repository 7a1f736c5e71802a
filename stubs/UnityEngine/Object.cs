// Stands in for the Unity engine's UnityEngine.Object: names, null semantics of destroyed objects,
// Destroy at the end of the frame and Instantiate cloning a whole hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal string _name = "";
        [NonSerialized] internal bool _destroyed;

        public string name
        {
            get { return this is Component c && c._gameObject != null ? c._gameObject._name : _name; }
            set { if (this is Component c && c._gameObject != null) c._gameObject._name = value; else _name = value ?? ""; }
        }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Destroys the object (a GameObject with its children, a component, or an asset) at the
        /// end of the current frame, or t seconds later.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            Engine.destroyQueue.Add((obj, Time.time + t));
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        /// <summary>Clones original (a GameObject or component with its whole hierarchy). References inside the
        /// hierarchy point at the clones; the copy enters the scene and gets Awake/OnEnable.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? ((Component)(Object)original)._gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Engine.building++;
            GameObject root;
            try { root = CloneTree(srcGo, map); }
            finally { Engine.building--; }
            foreach (var pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            root._name = srcGo._name + "(Clone)";
            if (parent != null) root._transform.SetParentRaw(parent);
            else
            {
                root._transform._localPosition = srcGo._transform.position;
                root._transform._localRotation = srcGo._transform.rotation;
            }
            if (parent == null || parent._gameObject._inScene) Engine.EnterScene(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src._name);
            go._active = src._active;
            go.tag = src.tag;
            if (src._transform is RectTransform) go.ReplaceTransform(typeof(RectTransform));
            map[src] = go;
            map[src._transform] = go._transform;
            foreach (var c in src._components)
                if (!(c is Transform)) map[c] = go.CreateComponent(c.GetType());
            foreach (var child in src._transform._children)
                CloneTree(child._gameObject, map)._transform.SetParentRaw(go._transform);
            return go;
        }

        // ---- serialized field copy (shared with the prefab loader) ----

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// <summary>The fields Unity would serialize: engine types keep all their state except [NonSerialized];
        /// script types their public and [SerializeField] fields.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached)) return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (IsEngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
                    }
                return fieldCache[type] = list.ToArray();
            }
        }

        /// <summary>A [Serializable] class of the game or the engine (not a framework collection).</summary>
        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                if (CopyValue(f.GetValue(src), map, depth, out object v)) f.SetValue(dst, v);
            }
        }

        /// <summary>A copy of a serialized value: objects inside the clone map are remapped, arrays, lists and
        /// [Serializable] classes are copied deeply; false for what Unity does not copy (delegates, other classes).</summary>
        static bool CopyValue(object v, Dictionary<object, object> map, int depth, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object uo) { if (map.TryGetValue(uo, out var m)) result = m; return true; }
            if (v is Delegate || depth > 10) return false;
            Type type = v.GetType();
            if (v is Array arr)
            {
                Type et = type.GetElementType();
                if (typeof(Delegate).IsAssignableFrom(et) || arr.Rank != 1) return false;
                var copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    if (CopyValue(arr.GetValue(i), map, depth + 1, out object e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v)
                    if (CopyValue(item, map, depth + 1, out object e)) copy.Add(e);
                result = copy;
                return true;
            }
            if (!IsSerializableClass(type)) return false;
            object inst = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, inst, map, depth + 1);
            result = inst;
            return true;
        }
    }
}
