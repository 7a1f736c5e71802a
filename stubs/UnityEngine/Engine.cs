// Stands in for the Unity engine's scene and player loop internals: the live objects, message calls
// by reflection, activation, coroutines, Invoke and end-of-frame destruction. Driven by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static int building;              // > 0 while a prefab or a clone is built outside the scene
        internal static GameObject ctorOwner;      // the object a component being constructed belongs to
        internal static int frame;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        internal static int invokeSeq;

        internal struct PendingInvoke { public MonoBehaviour owner; public string method; public float due; public int seq; }

        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        // ---- messages ----

        /// <summary>The most derived method of that name taking no arguments (private ones of base classes too).</summary>
        static MethodInfo MessageMethod(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                m = t.GetMethods(AnyInstance).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return messageCache[(type, name)] = m;
        }

        /// <summary>A method of that name taking nothing or one argument that fits value (a number also fits
        /// another number type, as reflection widens it).</summary>
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(AnyInstance))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 || ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType
                        : ps[0].ParameterType.IsInstanceOfType(value) || ps[0].ParameterType.IsPrimitive && value.GetType().IsPrimitive))
                        return m;
                }
            return null;
        }

        /// <summary>The argument list for a method found by FindMethod.</summary>
        internal static object[] Args(MethodInfo m, object value)
        {
            var ps = m.GetParameters();
            if (ps.Length == 0) return null;
            Type pt = ps[0].ParameterType;
            return new[] { pt.IsPrimitive && value != null && !pt.IsInstanceOfType(value) ? Convert.ChangeType(value, pt) : value };
        }

        /// <summary>Calls the method; an exception is logged (as Unity does) and the game goes on.</summary>
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void Message(Behaviour b, string name)
        {
            var m = MessageMethod(b.GetType(), name);
            if (m == null) return;
            // Here any message that returns an IEnumerator runs as a coroutine. Unity does this
            // for Start, but reports an error when Awake or Update is declared as a coroutine.
            if (Call(b, m, null) is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine, null);
        }

        // ---- scene and activation ----

        internal static void EnterScene(GameObject go)
        {
            MarkInScene(go);
            if (go.activeInHierarchy) ActivateTree(go);
        }

        static void MarkInScene(GameObject go)
        {
            go._inScene = true;
            objects.Add(go);
            foreach (var c in go._components) Register(c);
            foreach (var ch in go._transform._children) MarkInScene(ch._gameObject);
        }

        internal static void Register(Component c)
        {
            if (c is Behaviour b) behaviours.Add(b);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (nowActive) ActivateTree(go);
            else DeactivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            foreach (var c in go._components.ToArray())
                if (c is Behaviour b && !b._destroyed && go.activeInHierarchy) Activate(b);
            foreach (var ch in go._transform._children.ToArray())
                if (ch._gameObject.activeInHierarchy) ActivateTree(ch._gameObject);
        }

        /// <summary>Awake the first time the behaviour's object is active, then OnEnable if it is enabled.</summary>
        internal static void Activate(Behaviour b)
        {
            if (!b._awoken) { b._awoken = true; Message(b, "Awake"); }
            if (!b._destroyed && b.isActiveAndEnabled) Message(b, "OnEnable");
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is Behaviour b && b._awoken && b.enabled && !b._destroyed) Message(b, "OnDisable");
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (var ch in go._transform._children.ToArray())
                if (ch._gameObject._active) DeactivateTree(ch._gameObject);
        }

        /// <summary>
        /// Here a name containing '/' is compared whole against an object's name. Unity's
        /// GameObject.Find reads such a name as a path through the hierarchy.
        /// </summary>
        internal static GameObject FindActive(string name)
        {
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                var go = objects[i];
                if (!go._destroyed && go._name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        // ---- destruction ----

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject go)
            {
                if (go._inScene && go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                go._transform._parent?._children.Remove(go._transform);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c is Behaviour b && c._gameObject._inScene)
                {
                    if (b._awoken && b.isActiveAndEnabled) Message(b, "OnDisable");
                    if (b._awoken) Message(b, "OnDestroy");
                }
                Forget(c);
                c._gameObject._components.Remove(c);
            }
            else o._destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is Behaviour b && b._awoken && go._inScene && !c._destroyed) Message(b, "OnDestroy");
                Forget(c);
            }
            foreach (var ch in go._transform._children.ToArray()) DestroyTree(ch._gameObject);
            go._destroyed = true;
        }

        static void Forget(Component c)
        {
            c._destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                invokes.RemoveAll(i => i.owner == (object)mb);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner._destroyed || owner._gameObject == null || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            c.Resume();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines.ToArray()) if (c.owner == (object)owner) c.Stop();
        }

        // ---- serialized defaults of a new component or asset ----

        /// <summary>What Unity's serializer gives a new script: empty arrays and lists, "" strings, new
        /// [Serializable] class instances; with placeholders also blank engine objects for missing references
        /// (a child object named after the field carrying the field's component, or a blank asset), except
        /// where a description set null.</summary>
        internal static void FillDefaults(object target, bool placeholders, GameObject owner = null, ISet<(object, string)> keepNull = null, int depth = 0)
        {
            if (target is Component comp) owner = comp._gameObject;
            foreach (var f in Object.SerializedFields(target.GetType()))
            {
                if (Object.IsEngineType(f.DeclaringType)) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(target);
                if (v == null && keepNull != null && keepNull.Contains((target, f.Name))) continue;
                if (v == null) v = DefaultValue(ft, f.Name, placeholders, owner);
                if (v == null) continue;
                f.SetValue(target, v);
                // Here nested serializable classes are filled at most 5 levels deep. Unity's
                // serializer stops at a depth limit of 10.
                if (Object.IsSerializableClass(v.GetType()) && depth < 5) FillDefaults(v, placeholders, owner, keepNull, depth + 1);
            }
        }

        static object DefaultValue(Type ft, string name, bool placeholders, GameObject owner)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (Object.IsSerializableClass(ft) && ft.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(ft);
            // Unity's serializer leaves an unassigned reference to an engine object null. The
            // blank child objects and assets made below exist only in this stub. Even here, a
            // field stays null if it is typed Object, is abstract, or has a type that
            // Object.IsEngineType rejects.
            if (!placeholders || ft == typeof(Object) || !typeof(Object).IsAssignableFrom(ft) || !Object.IsEngineType(ft) || ft.IsAbstract) return null;
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                if (owner == null) return null;
                var child = new GameObject(name, typeof(RectTransform));
                child._transform.SetParentRaw(owner._transform);
                if (ft == typeof(GameObject)) return child;
                return child.GetComponent(ft) ?? child.AddComponent(ft);
            }
            if (ft.GetConstructor(Type.EmptyTypes) == null) return null;
            var asset = (Object)Activator.CreateInstance(ft);
            asset.name = name;
            return asset;
        }

        // ---- the frame ----

        /// <summary>The virtual clock has reached t (within float rounding).</summary>
        internal static bool Due(float t) { return Time.time >= t - 1e-4f; }

        internal static void RunStarts()
        {
            for (int round = 0; round < 10; round++)
            {
                bool any = false;
                foreach (var b in behaviours.ToArray())
                {
                    if (b._started || !b._awoken || b._destroyed || !b.isActiveAndEnabled) continue;
                    b._started = any = true;
                    Message(b, "Start");
                }
                if (!any) return;
            }
        }

        internal static void Pass(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (MessageMethod(b.GetType(), message) != null && b._started && !b._destroyed && b.isActiveAndEnabled)
                    Message(b, message);
        }

        internal static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.Ready) c.Resume();
        }

        internal static void RunInvokes()
        {
            var due = invokes.Where(i => Due(i.due)).OrderBy(i => i.due).ThenBy(i => i.seq).ToList();
            invokes.RemoveAll(i => Due(i.due));
            foreach (var i in due)
            {
                if (i.owner._destroyed) continue;
                var m = FindMethod(i.owner.GetType(), i.method, null);
                if (m == null || m.GetParameters().Length != 0)
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Call(i.owner, m, null);
            }
        }

        internal static void RunDestroys()
        {
            for (int round = 0; round < 100; round++)
            {
                var due = destroyQueue.Where(d => Due(d.due)).ToList();
                if (due.Count == 0) break;
                destroyQueue.RemoveAll(d => Due(d.due));
                foreach (var d in due) DestroyNow(d.obj);
            }
            objects.RemoveAll(o => o._destroyed);
            behaviours.RemoveAll(b => b._destroyed);
        }

        /// <summary>Ends every scene object (with OnDisable/OnDestroy) and clears the loop's state.</summary>
        internal static void Reset()
        {
            foreach (var go in objects.ToArray())
                if (!go._destroyed && go._transform._parent == null) DestroyNow(go);
            foreach (var go in objects) { go._destroyed = true; foreach (var c in go._components) c._destroyed = true; }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            frame = 0;
            building = 0;
        }
    }
}
