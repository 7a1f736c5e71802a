// Stands in for the Unity player's own loop and its input devices. UnityEngine.Host is the ONLY addition
// to Unity's API in this stand-in: a frame loop on a virtual clock (Step/Wait, 60 frames per second) and
// the host's input (Click, Drag, Type, Tap, Back, Send, network state), used by the player program and
// the tests.
// A frame: Start of newly active scripts, this frame's input, Update, coroutines (yield null, elapsed
// WaitForSeconds, WaitUntil...), due Invokes, LateUpdate, then the destroys of the frame. Work posted
// to the main thread's SynchronizationContext (async completions) runs at the start of the next frame.
// Each input call runs frames itself until its input was delivered (at least one frame).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        const float FrameTime = 1f / 60f;
        static readonly MainThreadContext mainThread = new MainThreadContext();

        /// <summary>As Unity's: callbacks posted from other threads run on the main thread, between frames.</summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> posted = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) { lock (posted) posted.Enqueue((d, state)); }

            public void RunPosted()
            {
                while (true)
                {
                    (SendOrPostCallback d, object state) work;
                    lock (posted) { if (posted.Count == 0) return; work = posted.Dequeue(); }
                    Safe(() => work.d(work.state));
                }
            }
        }
        static readonly Queue<Action> inputs = new Queue<Action>();

        /// <summary>What Application.internetReachability reports.</summary>
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>An active-in-hierarchy scene object by name, the most recently created first.</summary>
        public static GameObject FindActive(string name) { return Engine.FindActive(name); }

        /// <summary>Resets the engine: destroys every scene object, clears loaded assets, time 0, no input,
        /// PlayerPrefs from the new folder, network reachable by LAN.</summary>
        public static void Init(string persistentDataPath, int width = 1920, int height = 1080)
        {
            Engine.Reset();
            Resources.Clear();
            inputs.Clear();
            Time._time = Time._deltaTime = 0f;
            Input.BeginFrame();
            Input._mouseHeld = false;
            Input._mousePosition = Vector3.zero;
            Directory.CreateDirectory(persistentDataPath);
            Application._persistentDataPath = Path.GetFullPath(persistentDataPath);
            PlayerPrefs.Load();
            Screen._width = width;
            Screen._height = height;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            QuitRequested = false;
            SynchronizationContext.SetSynchronizationContext(mainThread);
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Step()
        {
            Engine.frame++;
            Time._deltaTime = FrameTime;
            Time._time = (float)(Engine.frame / 60.0);
            Input.BeginFrame();
            mainThread.RunPosted();
            Engine.RunStarts();
            if (inputs.Count > 0) Safe(inputs.Dequeue());
            Engine.Pass("Update");
            Engine.RunCoroutines();
            Engine.RunInvokes();
            Engine.Pass("LateUpdate");
            Engine.RunDestroys();
        }

        /// <summary>Runs frames for that much virtual time (at least one frame).</summary>
        public static void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds * 60.0 - 1e-3));
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>A mouse click on a UI object: pointer down, then pointer up and click (each sent to the
        /// first object up from go with a handler), over two frames; false if go is not active.</summary>
        public static bool Click(GameObject go)
        {
            if (!Usable(go, "Click")) return false;
            Vector2 pos = go.transform.position;
            var data = new PointerEventData(EventSystem.current) { position = pos };
            Run(() =>
            {
                Pointer(pos, true, false, true);
                ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            }, () =>
            {
                Pointer(pos, false, true, true);
                ExecuteHierarchy<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                ExecuteHierarchy<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            });
            return true;
        }

        /// <summary>Drags the first object up from go with a drag handler by (dx, dy): begin drag, five drag
        /// steps adding up to (dx, dy), end drag, over six frames.</summary>
        public static bool Drag(GameObject go, float dx, float dy)
        {
            if (!Usable(go, "Drag")) return false;
            GameObject target = FindHandler<IDragHandler>(go);
            if (target == null) { Debug.LogWarning("Host.Drag: nothing under '" + go.name + "' handles a drag"); Step(); return false; }
            const int steps = 5;
            Vector2 start = go.transform.position, step = new Vector2(dx / steps, dy / steps);
            var data = new PointerEventData(EventSystem.current) { position = start };
            var frames = new List<Action>();
            for (int i = 0; i < steps; i++)
            {
                bool first = i == 0;
                frames.Add(() =>
                {
                    data.delta = step;
                    data.position += step;
                    Pointer(data.position, first, false, true);
                    if (first) Execute<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
                    Execute<IDragHandler>(target, h => h.OnDrag(data));
                });
            }
            frames.Add(() =>
            {
                Pointer(data.position, false, true, true);
                Execute<IEndDragHandler>(target, h => h.OnEndDrag(data));
            });
            Run(frames.ToArray());
            return true;
        }

        /// <summary>Enters text in go's InputField as a user does: focus, text, then leaving the field (onEndEdit).</summary>
        public static bool Type(GameObject go, string text)
        {
            if (!Usable(go, "Type")) return false;
            var field = go.GetComponent<UI.InputField>();
            if (field == null) { Debug.LogWarning("Host.Type: '" + go.name + "' has no InputField"); Step(); return false; }
            // As a user does: focus the field, type, then leave it (which sends onEndEdit).
            Run(() =>
            {
                field.ActivateInputField();
                field.text = text;
            }, () => field.DeactivateInputField());
            return true;
        }

        /// <summary>A touch (and left mouse press) at screen point (x, y) that is not on the UI: began, then
        /// ended on the next frame.</summary>
        public static void Tap(float x, float y)
        {
            var pos = new Vector2(x, y);
            Run(() =>
            {
                Input.touches.Add(new Touch { position = pos });
                Pointer(pos, true, false, false);
            }, () =>
            {
                Input.touches.Add(new Touch { position = pos });
                Pointer(pos, false, true, false);
            });
        }

        /// <summary>The back key: Input.GetKeyDown(KeyCode.Escape) is true for one frame.</summary>
        public static void Back() { Run(() => Input.keysDown.Add(KeyCode.Escape)); }

        /// <summary>A native callback: SendMessage(method, arg) to the active object of that name.</summary>
        public static bool Send(string objectName, string method, string arg)
        {
            bool found = false;
            Run(() =>
            {
                var go = GameObject.Find(objectName);
                if (go == null) Debug.LogError("Host.Send: no active object '" + objectName + "'");
                else { found = true; go.SendMessage(method, arg); }
            });
            return found;
        }

        static bool Usable(GameObject go, string what)
        {
            if (go != null && go.activeInHierarchy && go._inScene) return true;
            Debug.LogWarning("Host." + what + ": '" + (ReferenceEquals(go, null) ? "null" : go._name) + "' is not an active scene object");
            Step();
            return false;
        }

        static void Run(params Action[] frames)
        {
            foreach (var f in frames) inputs.Enqueue(f);
            do Step(); while (inputs.Count > 0);
        }

        static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Pointer(Vector2 pos, bool down, bool up, bool overUI)
        {
            Input._mousePosition = pos;
            Input._mouseDown = down;
            Input._mouseUp = up;
            Input._mouseHeld = down || Input._mouseHeld && !up;
            EventSystem.pointerOverUI = overUI;
        }

        /// <summary>The handlers of T on go that may receive events (enabled, on an active object).</summary>
        static List<T> Handlers<T>(GameObject go)
        {
            return go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
        }

        static GameObject FindHandler<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static void Execute<T>(GameObject go, Action<T> call)
        {
            foreach (var h in Handlers<T>(go)) Safe(() => call(h));
        }

        /// <summary>Like ExecuteEvents.ExecuteHierarchy: the first object up from go with a handler gets it.</summary>
        static void ExecuteHierarchy<T>(GameObject go, Action<T> call)
        {
            var target = FindHandler<T>(go);
            if (target != null) Execute(target, call);
        }
    }
}
