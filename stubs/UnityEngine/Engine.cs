// Stand-in for the engine's player loop: the scene's objects, messages, the frame, destroys and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        enum Msg { Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit, OnTriggerEnter }
        const BindingFlags All = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, MethodInfo[]> msgCache = new Dictionary<Type, MethodInfo[]>();

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> pending = new List<Component>();
        internal static bool building;
        static readonly List<Object> doomed = new List<Object>();
        static readonly List<(MonoBehaviour b, string m, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        static double fixedAcc;
        internal static string sceneToLoad;

        public static bool InFrame { get; private set; }
        public static event Action FrameUpdate;

        public static IEnumerable<GameObject> AllGameObjects() => roots.ToArray().SelectMany(r => r.Tree());

        internal static MethodInfo Find(Type t, string name, int args)
        {
            for (; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(All).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
                if (m != null) return m;
            }
            return null;
        }

        static MethodInfo[] Messages(Type t)
        {
            if (!msgCache.TryGetValue(t, out var ms))
                msgCache[t] = ms = Enum.GetValues<Msg>().Select(m => Find(t, m.ToString(), m == Msg.OnApplicationPause || m == Msg.OnTriggerEnter ? 1 : 0)).ToArray();
            return ms;
        }

        internal static void LogException(Exception e) => Debug.LogError((e is TargetInvocationException t ? t.InnerException : e).ToString());

        internal static object Call(MethodInfo m, object target, params object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (Exception e) { LogException(e); return null; }
        }

        static object Send(MonoBehaviour b, Msg m, object arg = null)
        {
            var mi = b.msgs[(int)m];
            return mi == null ? null : Call(mi, b, arg == null ? null : new[] { arg });
        }

        static void SendAll(MonoBehaviour[] bs, Msg m)
        {
            foreach (var b in bs)
                if (b.live && b.started && b.msgs[(int)m] != null) Send(b, m);
        }

        internal static void SendTrigger(GameObject g, Collider other)
        {
            // Only live behaviours get OnTriggerEnter in this stub, unlike Unity, which also sends
            // trigger messages to disabled MonoBehaviours.
            foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                if (b.live) Send(b, Msg.OnTriggerEnter, other);
        }

        internal static void Added(Component c)
        {
            c.OnAttach();
            if (c is MonoBehaviour m)
            {
                m.msgs = Messages(m.GetType());
                behaviours.Add(m);
            }
            if (building) pending.Add(c);
            else if (c.gameObject.activeInHierarchy) Activate(c);
        }

        static void Activate(Component c)
        {
            if (!(c is MonoBehaviour m) || m.destroyed || !m.gameObject.activeInHierarchy) return;
            if (!m.awoken)
            {
                m.awoken = true;
                Send(m, Msg.Awake);
            }
            if (m.enabled && !m.live && !m.destroyed && m.gameObject.activeInHierarchy)
            {
                m.live = true;
                Send(m, Msg.OnEnable);
            }
        }

        internal static void ActivatePending(int from)
        {
            var list = pending.Skip(from).ToArray();
            pending.RemoveRange(from, list.Length);
            foreach (var c in list) Activate(c);
        }

        static void Disable(MonoBehaviour m)
        {
            Coroutines.StopAll(m);
            if (!m.live) return;
            m.live = false;
            Send(m, Msg.OnDisable);
        }

        internal static void ActiveChanged(GameObject g, bool nowActive)
        {
            if (building) return;
            if (nowActive) Walk(g);
            else foreach (var b in g.Tree().SelectMany(x => x.components).OfType<MonoBehaviour>().ToArray()) Disable(b);
        }

        static void Walk(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray()) Activate(c);
            foreach (var t in g.transform.children.ToArray()) Walk(t.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building || !(b is MonoBehaviour m)) return;
            if (m.enabled) { if (m.awoken) Activate(m); }
            else if (m.live)
            {
                m.live = false;
                Send(m, Msg.OnDisable);
            }
        }

        internal static void Destroy(Object o)
        {
            if (!o) return;
            // Outside a Step the object is destroyed at once in this stub, whereas Unity always
            // delays destruction until after the current Update loop.
            if (InFrame) doomed.Add(o);
            else DestroyNow(o);
        }

        static void DestroyNow(Object o)
        {
            if (!o) return;
            var g = o as GameObject;
            var comps = g != null ? g.Tree().SelectMany(x => x.components).ToArray() : o is Component c ? new[] { c } : new Component[0];
            var bs = comps.OfType<MonoBehaviour>().ToArray();
            foreach (var b in bs) Disable(b);
            foreach (var b in bs) if (b.awoken) Send(b, Msg.OnDestroy);
            if (g != null)
            {
                var p = g.transform.parentT;
                if (p != null) p.children.Remove(g.transform); else roots.Remove(g);
                foreach (var x in g.Tree()) x.destroyed = true;
            }
            else if (o is Component k) k.gameObject.components.Remove(k);
            foreach (var k in comps) { k.destroyed = true; k.OnRemove(); }
            o.destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour b, string m, float t) => invokes.Add((b, m, Time.timeD + t));

        public static void Step(float deltaTime)
        {
            InFrame = true;
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            float dt = Time.deltaTime = deltaTime * Time.timeScale;
            Time.unscaledD += deltaTime;
            Time.timeD += dt;
            var bs = behaviours.ToArray();
            foreach (var b in bs)
                if (b.live && !b.started)
                {
                    b.started = true;
                    if (Send(b, Msg.Start) is IEnumerator e) b.StartCoroutine(e);
                }
            // The fixed step is always 0.02 and the number of fixed steps per frame has no cap in
            // this stub, unlike Unity, whose Time.fixedDeltaTime can be set and whose maximum
            // allowed timestep limits the catch-up after a long frame.
            for (fixedAcc += dt; fixedAcc >= 0.02 - 1e-9; fixedAcc -= 0.02)
            {
                Time.deltaTime = 0.02f;
                SendAll(bs, Msg.FixedUpdate);
                Physics.Step(0.02f);
                Time.deltaTime = dt;
            }
            SendAll(bs, Msg.Update);
            FrameUpdate?.Invoke();
            Coroutines.Resume();
            SendAll(bs, Msg.LateUpdate);
            GUI.lastText = null;
            // OnGUI runs once per Step in this stub, whereas Unity may call it several times a
            // frame, once per GUI event.
            SendAll(bs, Msg.OnGUI);
            foreach (var iv in invokes.ToArray())
            {
                if (iv.b.destroyed) invokes.Remove(iv);
                else if (Time.timeD >= iv.at - 1e-6 && iv.b.gameObject.activeInHierarchy)
                {
                    invokes.Remove(iv);
                    var m = Find(iv.b.GetType(), iv.m, 0);
                    if (m != null) Call(m, iv.b);
                }
            }
            while (doomed.Count > 0)
            {
                var d = doomed.ToArray();
                doomed.Clear();
                foreach (var o in d) DestroyNow(o);
            }
            behaviours.RemoveAll(b => b.destroyed);
            if (sceneToLoad != null)
            {
                var s = sceneToLoad;
                sceneToLoad = null;
                SceneManagement.SceneManager.LoadNow(s);
            }
            InFrame = false;
        }

        internal static void DestroyScene(bool all)
        {
            foreach (var r in roots.ToArray()) if (all || !r.keep) DestroyNow(r);
            behaviours.RemoveAll(b => b.destroyed);
        }

        public static void Reset()
        {
            foreach (var g in AllGameObjects().ToArray())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            roots.Clear();
            behaviours.Clear();
            pending.Clear();
            doomed.Clear();
            invokes.Clear();
            Coroutines.all.Clear();
            building = InFrame = false;
            sceneToLoad = null;
            fixedAcc = Time.timeD = Time.unscaledD = 0;
            Time.frameCount = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Physics.Reset();
            PlayerPrefs.Unload();
            Input.ReleaseAll();
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (var b in behaviours.ToArray()) if (b.live) Send(b, Msg.OnApplicationPause, paused);
        }

        public static void SendApplicationQuit()
        {
            foreach (var b in behaviours.ToArray()) if (b.live) Send(b, Msg.OnApplicationQuit);
            PlayerPrefs.Save();
        }
    }
}
