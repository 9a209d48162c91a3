// The host loop of this stand-in; not Unity API. Unity itself runs the frames of a game: here the
// start (example/) and the tests call Host.Frame() for each one, and Host.Reset() between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Seconds per frame; one fixed step runs for every fixedDeltaTime that passes.</summary>
        public static float frameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float time)> doomed = new List<(Object, float)>();
        static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float fixedTime;

        /// <summary>Runs one frame: Start, fixed steps, Update, timers, LateUpdate, audio, OnGUI, rendering, destruction.</summary>
        public static void Frame()
        {
            Time.deltaTime = frameTime;
            Time.time += frameTime;
            RunStarts();

            fixedTime += frameTime;
            while (fixedTime >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.deltaTime = frameTime;
            }

            Each("Update");
            RunTimers();
            Each("LateUpdate");

            foreach (AudioSource source in Live<AudioSource>()) source.Step(frameTime);
            Microphone.Step(frameTime);

            Each("OnGUI");
            GUI.pressed.Clear();

            foreach (Camera cam in Live<Camera>())
                foreach (Component c in cam.gameObject.components.ToArray())
                    if (c is MonoBehaviour mb && mb.enabled && !c.destroyed)
                        Call(c, "OnRenderImage", new RenderTexture(Screen.width, Screen.height), null);

            foreach (var d in doomed.ToArray())
            {
                if (d.time > Time.time + 1e-5f) continue;
                doomed.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given number of seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / frameTime);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Forgets every object but those kept (with their children) and all engine state, for the next test.</summary>
        public static void Reset(params GameObject[] keep)
        {
            List<GameObject> kept = new List<GameObject>();
            foreach (GameObject g in keep) if (g != null) g.Subtree(kept);
            foreach (GameObject g in objects.ToArray())
            {
                if (kept.Contains(g)) continue;
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
                objects.Remove(g);
            }
            doomed.Clear();
            invokes.Clear();
            routines.Clear();
            fixedTime = 0;
            Time.time = 0;
            Time.deltaTime = frameTime;
            Random.InitState(1);
            Input.Reset();
            Debug.messages.Clear();
            Debug.rays.Clear();
            LayerMask.ResetLayers();
            Physics2D.ignored.Clear();
            GUI.pressed.Clear();
            Graphics.blits.Clear();
            Microphone.Reset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            SceneManagement.SceneManager.Reset();
        }

        internal static List<T> Live<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject g in objects.ToArray())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components)
                    if (c is T t && !c.destroyed && (!(c is Behaviour b) || b.enabled)) found.Add(t);
            }
            return found;
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<MonoBehaviour> waiting = Live<MonoBehaviour>().FindAll(m => m.awoken && !m.started);
                if (waiting.Count == 0) return;
                foreach (MonoBehaviour m in waiting)
                {
                    if (m.destroyed || m.started) continue;
                    m.started = true;
                    Call(m, "Start");
                }
            }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour m in Live<MonoBehaviour>())
                if (m.started && !m.destroyed && m.enabled && m.gameObject.activeInHierarchy) Call(m, message);
        }

        static void RunTimers()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.owner == null) { invokes.Remove(inv); continue; }
                if (inv.time > Time.time + 1e-5f) continue;
                invokes.Remove(inv);
                Call(inv.owner, inv.method);
            }
            foreach (Coroutine r in routines.ToArray())
            {
                if (r.owner == null || !r.owner.gameObject.activeInHierarchy) r.done = true;
                else if (r.wait != null ? r.wait.done : r.wakeTime <= Time.time + 1e-5f) Step(r);
                if (r.done) routines.Remove(r);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time) => invokes.Add((owner, method, Time.time + time));

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine r = new Coroutine { owner = owner };
            r.stack.Push(routine);
            Step(r);
            if (!r.done) routines.Add(r);
            return r;
        }

        /// <summary>Runs a coroutine up to its next yield: null waits a frame, WaitForSeconds its time.</summary>
        static void Step(Coroutine r)
        {
            r.wait = null;
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); r.done = true; return; }
                if (!more) { r.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { r.stack.Push(nested); continue; }
                if (current is WaitForSeconds w) r.wakeTime = Time.time + w.seconds;
                else if (current is Coroutine other) r.wait = other;
                else r.wakeTime = Time.time + frameTime * 0.5f;
                return;
            }
            r.done = true;
        }

        internal static void Activate(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Call(c, "Awake");
            }
            if (c is MonoBehaviour mb && mb.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
        }

        internal static void Deactivate(Component c)
        {
            if (c is MonoBehaviour mb && c.awoken && mb.enabled && !c.destroyed) Call(c, "OnDisable");
        }

        /// <summary>Calls a message by name, private or public; a method without parameters ignores the arguments.</summary>
        internal static void Call(Component c, string name, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name, Math.Max(1, args?.Length ?? 1));
            if (m == null) return;
            int count = m.GetParameters().Length;
            object[] pass = new object[count];
            for (int i = 0; i < count && args != null && i < args.Length; i++) pass[i] = args[i];
            try
            {
                object result = m.Invoke(c, pass);
                // Here any message that returns an IEnumerator starts a coroutine, Update
                // included, while Unity allows this only for some messages, such as Start.
                if (result is IEnumerator routine && c is MonoBehaviour owner) StartCoroutine(owner, routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        /// <summary>The script's method of that name, private or public, taking at most maxParameters.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int maxParameters)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= maxParameters) { m = candidate; break; }
            return methods[(type, name)] = m;
        }

        /// <summary>As in Unity, an exception in a message is logged and the frame goes on.</summary>
        static void Report(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        internal static void ScheduleDestroy(Object obj, float delay) => doomed.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                List<GameObject> subtree = new List<GameObject>();
                g.Subtree(subtree);
                foreach (GameObject o in subtree)
                    if (o.activeInHierarchy) foreach (Component c in o.components.ToArray()) Deactivate(c);
                foreach (GameObject o in subtree)
                    foreach (Component c in o.components.ToArray()) if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
                g.transform.SetParent(null);
                foreach (GameObject o in subtree)
                {
                    foreach (Component c in o.components) c.destroyed = true;
                    o.destroyed = true;
                    objects.Remove(o);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                // A Transform skips this branch and is only marked destroyed below, while Unity
                // refuses to destroy a Transform and logs an error.
                if (c.gameObject.activeInHierarchy) Deactivate(c);
                if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        /// <summary>Copies an object, its scripts' fields and its children; the copy then wakes.</summary>
        internal static GameObject Clone(GameObject source)
        {
            GameObject copy = CloneInactive(source, null, source.name + "(Clone)");
            if (copy.activeInHierarchy)
            {
                List<GameObject> subtree = new List<GameObject>();
                copy.Subtree(subtree);
                foreach (GameObject o in subtree) foreach (Component c in o.components.ToArray()) Activate(c);
            }
            return copy;
        }

        static GameObject CloneInactive(GameObject source, Transform parent, string name)
        {
            GameObject copy = new GameObject(name) { tag = source.tag, layer = source.layer };
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                // Field values are copied as they are, so a field that points into the source's
                // own hierarchy still points at the original, while Unity's Instantiate redirects
                // such references to the copies.
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(clone, f.GetValue(c));
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in source.transform.children) CloneInactive(child.gameObject, copy.transform, child.name);
            if (!source.activeSelf) copy.SetActive(false);
            return copy;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float wakeTime;
        internal Coroutine wait;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// When the time comes, a name with no matching method is skipped silently, while Unity
        /// logs an error for it.
        /// </summary>
        public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time);
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)Host.FindMethod(GetType(), methodName, 1).Invoke(this, null));

        public static void print(object message) => Debug.Log(message);
    }
}
