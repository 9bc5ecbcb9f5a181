// Part of the stand-in for the Unity engine: Engine, the host-facing frame loop with the lifecycle, coroutines and pointer input.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;

[assembly: InternalsVisibleTo("DOTween")]
[assembly: InternalsVisibleTo("BestHTTP")]
[assembly: InternalsVisibleTo("Host")]
[assembly: InternalsVisibleTo("Game.Tests")]

namespace UnityEngine
{
    public static class Engine
    {
        internal static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static event Action FrameUpdate;
        internal static event Action OnReset;
        // Counts the resets: a reset is a new start, which no request of the one before answers.
        internal static int Generation { get; private set; }

        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int frame;
        static bool inStep, inEndOfFrame;

        // Instantiates every root object of Resources/<layout>.layout into the scene, keeping their names.
        public static void LoadScene(string layout)
        {
            var file = Resources.LoadLayout(layout) ?? throw new FileNotFoundException("No layout " + layout, Path.Combine(ResourcesPath, layout + ".layout"));
            Cloner.Clone(file, false, out _);
        }

        // Thread-safe: the action runs on the main thread in the next Step.
        public static void Post(Action action)
        {
            if (action is not null) posted.Enqueue(action);
        }

        /// <summary>
        /// Step itself calls only Start and Update on the scripts; Unity's frame also runs
        /// FixedUpdate and LateUpdate, and Step calls neither of them.
        /// </summary>
        public static void Step(float dt)
        {
            frame++;
            inStep = true;
            Time.time += dt;
            Time.deltaTime = dt;
            var all = Behaviours();
            foreach (var b in all) if (!b.started && b.Alive && b.isOn) { b.started = true; Call(b, "Start"); }
            // The network's callbacks come in an Update, so after the Starts that are due.
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out var action); n--) Safe(action);
            foreach (var b in all) if (b.started && b.Alive && b.isOn) Call(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.wait != Coroutine.Wait.EndOfFrame && Ready(c)) Resume(c);
            Raise(FrameUpdate);
            inEndOfFrame = true;
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.wait == Coroutine.Wait.EndOfFrame && c.frame <= frame) Resume(c);
            inEndOfFrame = false;
            coroutines.RemoveAll(c => c.done);
            DestroyQueued();
            Input.EndFrame();
            inStep = false;
        }

        // Empties the scene, time, queues and input (for tests); DOTween drops its tweens on OnReset.
        public static void Reset()
        {
            foreach (var g in SceneObjects()) MarkDestroyed(g);
            roots.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            while (posted.TryDequeue(out _)) { }
            frame = 0;
            Generation++;
            Time.time = Time.deltaTime = 0;
            Input.Clear();
            EventSystem.systems.Clear();
            Resources.ClearCache();
            pressed = null; pointer = null; isDown = false;
            Raise(OnReset);
        }

        // ---- input of the next frame (call between Steps, on the main thread) ----
        internal static void PressKey(KeyCode key) => Input.keys.Add(key);
        internal static void SetTouches(params Touch[] touches) => Input.touches = touches ?? Array.Empty<Touch>();
        internal static void SetGravity(Vector3 gravity) => Input.gyro.gravity = gravity;

        // ---- pointer: Unity's event routing on one object, at its screen position ----
        static GameObject pressed;
        static PointerEventData pointer;
        static bool isDown;

        internal static Vector2 ScreenPosition(GameObject go) =>
            (Vector2)go.transform.position + new Vector2(Screen.width / 2f, Screen.height / 2f);

        // An object takes the pointer when it is active and no CanvasGroup above it blocks it.
        internal static bool CanPoint(GameObject go)
        {
            // Whether an object takes the pointer depends only on its being active and on the
            // CanvasGroup flags above it. Unity's EventSystem instead raycasts from the pointer's
            // position, so here no Graphic's raycastTarget setting and no object lying on top can
            // catch or block the press.
            if (go is null || !go.Alive || go.isPrefab || !go.activeInHierarchy) return false;
            for (var t = go.transform; t is not null; t = t.parentT)
                foreach (var c in t.go.components)
                    if (c is CanvasGroup g && g.enabled && (!g.interactable || !g.blocksRaycasts)) return false;
            return true;
        }

        internal static bool Click(GameObject go) => PointerDown(go) && PointerUp(go);

        internal static bool PointerDown(GameObject go)
        {
            if (!CanPoint(go)) return false;
            pointer = new PointerEventData(EventSystem.current) { position = ScreenPosition(go) };
            isDown = true;
            Input.mouse[0] = true;
            if (Input.touches.Length == 0) Input.touches = new[] { new Touch { position = pointer.position, phase = TouchPhase.Began } }; // on the phone a press is a touch
            EventSystem.current?.SetSelectedGameObject(go);
            pressed = Handler<IPointerDownHandler>(go) ?? Handler<IPointerClickHandler>(go);
            var ev = pointer;
            Send<IPointerDownHandler>(pressed, h => h.OnPointerDown(ev));
            return true;
        }

        // Releases the pointer over go: up to the pressed object, then a click when go's click handler is that object.
        internal static bool PointerUp(GameObject go)
        {
            if (!isDown) return false;
            var (target, ev) = Release(go);
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(ev));
            if (target is not null && CanPoint(go) && ReferenceEquals(Handler<IPointerClickHandler>(go), target))
                Send<IPointerClickHandler>(target, h => h.OnPointerClick(ev));
            return true;
        }

        // Press, begin drag, several drag moves from the object's screen position to screenTo, release, end drag.
        internal static bool Drag(GameObject go, Vector2 screenTo, int steps = 5)
        {
            if (!PointerDown(go)) return false;
            var ev = pointer;
            var from = ev.position;
            var dragGo = Handler<IDragHandler>(go);
            for (int i = 1; dragGo is not null && i <= steps; i++)
            {
                ev.position = from + (screenTo - from) * (i / (float)steps);
                // Begin-drag is sent with the first move, with no drag threshold. Unity's input
                // module waits for the pointer to pass its pixel drag threshold and has already
                // sent OnInitializePotentialDrag at the press; the stub sends no
                // OnInitializePotentialDrag.
                if (i == 1) Send<IBeginDragHandler>(dragGo, h => h.OnBeginDrag(ev));
                Send<IDragHandler>(dragGo, h => h.OnDrag(ev));
            }
            ev.position = screenTo;
            // The release sends no OnDrop to the object under the pointer, which Unity's input
            // module does before ending the drag.
            var (target, _) = Release(go);
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(ev));
            Send<IEndDragHandler>(dragGo, h => h.OnEndDrag(ev));
            return true;
        }

        static (GameObject, PointerEventData) Release(GameObject go)
        {
            var r = (pressed, pointer ?? new PointerEventData(EventSystem.current) { position = ScreenPosition(go) });
            pressed = null; pointer = null; isDown = false;
            return r;
        }

        static bool Usable(Component c) => c is not Behaviour b || b.isActiveAndEnabled;

        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go.transform; t is not null; t = t.parentT)
                foreach (var c in t.go.components) if (c is T && Usable(c)) return t.go;
            return null;
        }

        static void Send<T>(GameObject target, Action<T> f)
        {
            if (target is null || !target.Alive) return;
            foreach (var c in target.components.ToArray()) if (c is T h && Usable(c)) Safe(() => f(h));
        }

        // ---- lifecycle ----
        internal static void SyncTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) Sync(mb);
            foreach (var t in go.transform.children.ToArray()) SyncTree(t.go);
        }

        // Brings one script in line with its object's state: Awake once, then OnEnable/OnDisable on changes.
        internal static void Sync(MonoBehaviour b)
        {
            if (!b.Alive || b.go.isPrefab) return;
            bool active = b.go.activeInHierarchy;
            if (!active) b.StopAllCoroutines();
            if (!b.awoken)
            {
                if (!active) return;
                b.awoken = true;
                Call(b, "Awake");
                if (!b.Alive) return;
            }
            bool on = b.enabledField && b.go.activeInHierarchy;
            if (on == b.isOn) return;
            b.isOn = on;
            Call(b, on ? "OnEnable" : "OnDisable");
        }

        // A script's own parameterless method, private included; a subclass's hides its base's.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; m is null && t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        static void Call(MonoBehaviour b, string name)
        {
            var m = FindMethod(b.GetType(), name);
            if (m is null) return;
            // The method's return value is dropped, so a Start declared as IEnumerator is only
            // created and its body never runs; Unity runs such a Start as a coroutine.
            try { m.Invoke(b, null); }
            catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException is not null) e = e.InnerException;
            var stack = (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_"));
            Debug.LogError($"{e.GetType().Name}: {e.Message}\n{string.Join("\n", stack).TrimEnd()}");
        }

        internal static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { LogException(e); }
        }

        static void Raise(Action ev)
        {
            if (ev is null) return;
            foreach (var d in ev.GetInvocationList()) Safe((Action)d);
        }

        internal static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in roots.ToArray()) Collect(r.go, list);
            return list;
        }

        static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var t in g.transform.children) Collect(t.go, into);
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in SceneObjects())
                foreach (var c in g.components) if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        // ---- coroutines ----
        static bool Ready(Coroutine c) => c.wait switch
        {
            Coroutine.Wait.Frame => frame >= c.frame,
            Coroutine.Wait.Seconds => frame > c.frame && Time.time >= c.until,
            Coroutine.Wait.Routine => ((Coroutine)c.waitFor).done,
            Coroutine.Wait.Operation => ((AsyncOperation)c.waitFor).isDone,
            _ => false,
        };

        static void Resume(Coroutine c)
        {
            if (!c.owner.Alive || !c.owner.go.activeInHierarchy) { Finish(c); return; }
            Advance(c);
        }

        // Runs the coroutine to its next yield; nested IEnumerators run at once, inside it.
        internal static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator inner: c.stack.Push(inner); continue;
                    case WaitForSeconds w: c.wait = Coroutine.Wait.Seconds; c.until = Time.time + w.seconds; c.frame = frame; return;
                    case WaitForEndOfFrame:
                        c.wait = Coroutine.Wait.EndOfFrame;
                        c.frame = inStep && !inEndOfFrame ? frame : frame + 1;
                        return;
                    case Coroutine other: c.wait = Coroutine.Wait.Routine; c.waitFor = other; return;
                    case AsyncOperation op: c.wait = Coroutine.Wait.Operation; c.waitFor = op; return;
                    default: c.wait = Coroutine.Wait.Frame; c.frame = frame + 1; return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            c.owner.running.RemoveRef(c);
        }

        // ---- destroy (deferred to the end of the frame) ----
        static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list)
                {
                    if (o.destroyed) continue;
                    if (o is GameObject g && !g.isPrefab)
                    {
                        var all = new List<GameObject>();
                        Collect(g, all);
                        foreach (var x in all) foreach (var c in x.components.ToArray()) EndScript(c);
                        g.transform.Siblings?.RemoveRef(g.transform);
                        foreach (var x in all) MarkDestroyed(x);
                    }
                    else if (o is Component c && c is not Transform && c.go is not null && !c.go.isPrefab)
                    {
                        EndScript(c);
                        c.go.components.RemoveRef(c);
                        c.destroyed = true;
                    }
                }
            }
        }

        static void EndScript(Component c)
        {
            if (c is not MonoBehaviour b || b.destroyed) return;
            b.StopAllCoroutines();
            if (b.isOn) { b.isOn = false; Call(b, "OnDisable"); }
            if (b.awoken) Call(b, "OnDestroy");
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
        }

        internal static void RemoveRef<T>(this List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }
    }
}
