// Stand-in for the Unity engine: Behaviour, MonoBehaviour, coroutines, and the world with its frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool en = true;

        public bool enabled
        {
            get => en;
            set { if (en == value) return; en = value; SyncState(); }
        }

        public bool isActiveAndEnabled => en && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        public static void print(object message) => Debug.Log(message);

        internal override void SyncState()
        {
            if (destroyed || World.building || !go.InScene) return;
            if (!awoken && go.activeInHierarchy) { awoken = true; World.Call(this, "Awake"); }
            bool now = !destroyed && en && go.activeInHierarchy;
            if (now != live) { live = now; World.Call(this, now ? "OnEnable" : "OnDisable"); }
            if (!go.activeInHierarchy) StopAllCoroutines();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            World.routines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

        public void StopAllCoroutines()
        {
            foreach (var c in World.routines) if (ReferenceEquals(c.owner, this)) c.done = true;
        }

        public void Invoke(string methodName, float time) => World.invokes.Add((this, methodName, Time.now + time));
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    // A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Coroutine waitFor;
        double resumeAt;
        bool realtime;
        int yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal bool Ready()
        {
            if (waitFor != null) return waitFor.done;
            if (Time.frame <= yieldFrame) return false;
            return (realtime ? Time.realNow : Time.now) >= resumeAt - 1e-6;
        }

        internal void Step()
        {
            while (!done && stack.Count > 0)
            {
                IEnumerator e = stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { World.LogException(ex); done = true; return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitFor = y as Coroutine;
                realtime = y is WaitForSecondsRealtime;
                resumeAt = y is WaitForSeconds w ? Time.now + w.seconds : y is WaitForSecondsRealtime r ? Time.realNow + r.seconds : 0;
                yieldFrame = Time.frame;
                return;
            }
            done = true;
        }
    }

    // Every object of the world, the lifecycle calls and the frame loop.
    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> comps = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour mb, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static readonly List<string> log = new List<string>();
        internal static bool building;
        internal static int serial, pendingLoad = -1;
        static double fixedAcc;
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static Component Create(Type type, GameObject g)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.components.Add(c);
            comps.Add(c);
            return c;
        }

        // Brings the lifecycle of an object and its children in line with their active/enabled state.
        internal static void Sync(GameObject g)
        {
            if (building || !g.InScene) return;
            foreach (var c in g.components.ToArray()) c.SyncState();
            foreach (var ch in g.transform.children.ToArray()) Sync(ch.go);
        }

        // A lifecycle or message method by name, private or public; with an argument, a one-parameter form is preferred.
        internal static MethodInfo Method(Type type, string name, bool withArg)
        {
            if (methods.TryGetValue((type, name, withArg), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = c.GetParameters().Length;
                    if (c.Name == name && (n == 0 || withArg && n == 1) && (m == null || n == 1)) m = c;
                }
            return methods[(type, name, withArg)] = m;
        }

        internal static object Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            var m = Method(mb.GetType(), name, withArg);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
            catch (ArgumentException e) { LogException(e); return null; }
        }

        // As in Unity, an exception in a script is logged and the frame goes on.
        internal static void LogException(Exception e)
        {
            log.Add($"{e.GetType().Name}: {e.Message}");
            Console.Error.WriteLine(e);
        }

        static List<Component> Snapshot()
        {
            comps.RemoveAll(c => c.destroyed);
            objects.RemoveAll(g => g.destroyed);
            return new List<Component>(comps);
        }

        static void Pass(string name)
        {
            foreach (var c in Snapshot())
                if (c is MonoBehaviour mb && mb.started && mb.live && !mb.destroyed) Call(mb, name);
        }

        internal static void Frame()
        {
            Time.frame++;
            Time.udt = EngineHost.FrameTime;
            Time.dt = EngineHost.FrameTime * Time.timeScale;
            Time.now += Time.dt;
            Time.realNow += Time.udt;
            Input.BeginFrame();

            foreach (var c in Snapshot())
                if (c is MonoBehaviour mb && !mb.started && mb.live && !mb.destroyed)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }

            fixedAcc += Time.dt;
            // Unlike Unity, which caps each frame's time at Time.maximumDeltaTime, nothing limits
            // the catch-up here. A long FrameTime runs every fixed step it owes in one frame: for
            // example, 0.1 s at the default 0.02 s gives five FixedUpdate passes.
            while (Time.fixedDeltaTime > 0 && fixedAcc >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAcc -= Time.fixedDeltaTime;
                Time.inFixed = true;
                Pass("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixed = false;
            }

            foreach (var c in Snapshot())
                if (c is NavMeshAgent agent && !agent.destroyed) agent.Move(Time.dt);

            Pass("Update");
            RunRoutines();
            Pass("LateUpdate");

            double end = Time.now + 1e-6;
            var due = destroys.FindAll(d => d.at <= end);
            destroys.RemoveAll(d => d.at <= end);
            foreach (var d in due) DestroyNow(d.obj);

            Input.EndFrame();
            if (pendingLoad >= 0) { int i = pendingLoad; pendingLoad = -1; LoadScene(i); }
        }

        static void RunRoutines()
        {
            foreach (var r in routines.ToArray())
                if (!r.done && r.Ready()) r.Step();
            routines.RemoveAll(r => r.done);
            double end = Time.now + 1e-6;
            var due = invokes.FindAll(i => i.at <= end);
            invokes.RemoveAll(i => i.at <= end);
            foreach (var inv in due)
                if (!inv.mb.destroyed) Call(inv.mb, inv.method);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                Subtree(g, all);
                foreach (var x in all) foreach (var c in x.components.ToArray()) Disable(c);
                foreach (var x in all) foreach (var c in x.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                foreach (var x in all) { x.destroyed = true; foreach (var c in x.components) Kill(c); }
                g.transform.Attach(null);
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                Disable(c);
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                c.go.components.Remove(c);
                Kill(c);
            }
            else o.destroyed = true;
        }

        static void Subtree(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var ch in g.transform.children) Subtree(ch.go, all);
        }

        static void Disable(Component c)
        {
            if (c is MonoBehaviour mb && mb.live) { mb.live = false; Call(mb, "OnDisable"); }
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            foreach (var r in routines) if (ReferenceEquals(r.owner, c)) r.done = true;
            invokes.RemoveAll(i => ReferenceEquals(i.mb, c));
        }

        // Destroys the scene's objects (not the kept ones, not assets), builds the scene, then runs Awake/OnEnable of what it made.
        internal static void LoadScene(int index)
        {
            if (!scenes.TryGetValue(index, out var build))
            {
                Debug.LogError($"Scene with build index: {index} couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.transform.parent is null && !g.prefab && !g.keep) DestroyNow(g);
            int mark = serial;
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (var g in objects.ToArray())
                if (g.serial > mark && !g.destroyed)
                    foreach (var c in g.components.ToArray()) c.SyncState();
        }

        internal static void Clear()
        {
            foreach (var g in objects) g.destroyed = true;
            foreach (var c in comps) c.destroyed = true;
            objects.Clear(); comps.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear(); scenes.Clear(); log.Clear();
            building = false;
            pendingLoad = -1;
            fixedAcc = 0;
        }
    }
}
