// Stand-in for Unity's engine API (headless): the frame loop the host drives (Start, Update, animators, coroutines, async continuations, deferred Destroy).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;       // Coroutine or AsyncOperation being waited on
        internal float resumeAt = -1;  // WaitForSeconds, in scaled Time.time
        internal int steppedFrame = -1;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // The host's handle on the engine: one call of Tick is one frame.
    public static class FrameLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Animator> animators = new List<Animator>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<GameObject> pendingDestroy = new List<GameObject>();
        static readonly List<Component> pendingComponentDestroy = new List<Component>();
        static LoopContext context;
        static bool ticking;

        public static int Frame { get; private set; }
        // The scene's live root objects, in order.
        public static IReadOnlyList<GameObject> Roots => roots.FindAll(g => !g.destroyed);

        // Makes async continuations resume inside Tick on the calling thread (done by the first Tick too).
        public static void Install()
        {
            context ??= new LoopContext();
            context.threadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        public static void Tick(float deltaTime)
        {
            if (ticking) throw new InvalidOperationException("FrameLoop.Tick called from inside a frame");
            if (context == null || SynchronizationContext.Current != context || context.threadId != Environment.CurrentManagedThreadId) Install();
            ticking = true;
            // Continuations posted during this frame (a server's answer among them) run next frame.
            int ready = context.Count;
            try
            {
                Frame++;
                Time.deltaTime = deltaTime;
                Time.time += deltaTime;

                foreach (var b in behaviours.ToArray())
                {
                    if (b.started || b.destroyed || b.go.pendingDestroy || !b.isActiveAndEnabled || !b.go.IsLive) continue;
                    b.started = true;
                    if (Messages.Call(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
                }
                // Each frame sends Start and then Update, and never sends LateUpdate or
                // FixedUpdate, unlike Unity, which also calls LateUpdate every frame and
                // FixedUpdate on its fixed timestep.
                foreach (var b in behaviours.ToArray())
                    if (b.started && !b.destroyed && b.isActiveAndEnabled) Messages.Call(b, "Update");

                foreach (var a in animators.ToArray()) if (!a.destroyed) a.Step();

                foreach (var co in coroutines.ToArray()) if (!co.done && co.steppedFrame != Frame) Step(co);
                coroutines.RemoveAll(c => c.done);

                context.Pump(ready);

                ProcessDestroys();
            }
            finally { ticking = false; }
        }

        // Sends OnApplicationPause(paused) to every active behaviour.
        public static void Pause(bool paused)
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.isActiveAndEnabled) Messages.Call(b, "OnApplicationPause", true, paused);
        }

        public static void Quit()
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.isActiveAndEnabled) Messages.Call(b, "OnApplicationQuit");
        }

        // Destroys every scene object at once, running their OnDestroy, and resets the loop (for tests).
        public static void Clear()
        {
            foreach (var g in roots.ToArray()) if (!g.destroyed) DestroyNow(g, false);
            roots.Clear(); behaviours.Clear(); animators.Clear(); coroutines.Clear();
            pendingDestroy.Clear(); pendingComponentDestroy.Clear();
            context?.Drop();
            Frame = 0;
            Time.time = 0; Time.deltaTime = 0;
        }

        // ---- engine-internal ----

        internal static void Walk(Action<GameObject> visit)
        {
            void Rec(Transform t) { visit(t.go); foreach (var c in t.children.ToArray()) Rec(c); }
            foreach (var g in roots.ToArray()) if (!g.destroyed) Rec(g.transform);
        }

        internal static void Register(Component c)
        {
            if (c.registered) return;
            c.registered = true;
            if (c is MonoBehaviour b) behaviours.Add(b);
            else if (c is Animator a) animators.Add(a);
        }

        internal static void RegisterTree(GameObject g)
        {
            foreach (var c in g.components) Register(c);
            foreach (var t in g.transform.children) RegisterTree(t.go);
        }

        internal static void ChildrenChanged(Transform t)
        {
            var g = t.go;
            if (g.destroyed || g.pendingDestroy || !g.IsLive) return;
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed && b.isActiveAndEnabled) Messages.Call(b, "OnTransformChildrenChanged");
        }

        internal static void MarkDestroy(GameObject g)
        {
            if (g.pendingDestroy) return;
            g.pendingDestroy = true;
            pendingDestroy.Add(g);
        }

        internal static void MarkDestroy(Component c)
        {
            if (!pendingComponentDestroy.Contains(c)) pendingComponentDestroy.Add(c);
        }

        static void ProcessDestroys()
        {
            for (int round = 0; round < 100 && (pendingDestroy.Count > 0 || pendingComponentDestroy.Count > 0); round++)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var g in batch) if (!g.destroyed) DestroyNow(g, true);
                var comps = pendingComponentDestroy.ToArray();
                pendingComponentDestroy.Clear();
                foreach (var c in comps)
                {
                    if (c.destroyed) continue;
                    if (c is MonoBehaviour b && (b.started || b.isActiveAndEnabled)) Messages.Call(b, "OnDestroy");
                    c.destroyed = true;
                    c.go.components.Remove(c);
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
            animators.RemoveAll(a => a.destroyed);
        }

        static void DestroyNow(GameObject g, bool notifyParent)
        {
            var all = new List<GameObject>();
            void Collect(GameObject x) { all.Add(x); foreach (var c in x.transform.children) Collect(c.go); }
            Collect(g);
            foreach (var x in all)
            {
                bool wasActive = x.activeInHierarchy;
                foreach (var c in x.components.ToArray())
                    if (c is MonoBehaviour b && !b.destroyed && (b.started || wasActive)) Messages.Call(b, "OnDestroy");
            }
            var parent = g.transform.parentT;
            if (parent != null) { parent.children.Remove(g.transform); g.transform.parentT = null; }
            else roots.Remove(g);
            foreach (var x in all)
            {
                x.destroyed = true;
                x.pendingDestroy = true;
                foreach (var c in x.components) c.destroyed = true;
            }
            if (notifyParent && parent != null) ChildrenChanged(parent);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            var co = new Coroutine { owner = owner };
            if (owner.destroyed || !owner.go.activeInHierarchy || !owner.go.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutinesUnder(Transform t)
        {
            foreach (var co in coroutines)
                if (!co.done && co.owner.go != null && co.owner.transform.IsChildOf(t)) co.done = true;
        }

        static void Step(Coroutine co)
        {
            var owner = co.owner;
            if (owner.destroyed || !owner.go.activeInHierarchy) { co.done = true; return; }
            if (co.resumeAt >= 0) { if (Time.time + 1e-5f < co.resumeAt) return; co.resumeAt = -1; }
            if (co.waitFor is Coroutine inner && !inner.done) return;
            if (co.waitFor is AsyncOperation op && !op.isDone) return;
            co.waitFor = null;
            co.steppedFrame = Frame;
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    case WaitForSeconds w: co.resumeAt = Time.time + w.seconds; return;
                    case Coroutine c: co.waitFor = c; return;
                    case AsyncOperation a: co.waitFor = a; return;
                    default: return; // null or anything else: next frame
                }
            }
            co.done = true;
        }

        // Single-thread SynchronizationContext: posted callbacks run inside Tick on the loop thread.
        sealed class LoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            internal int threadId;

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override SynchronizationContext CreateCopy() => this;

            internal int Count => queue.Count;
            internal void Pump(int n)
            {
                for (; n > 0 && queue.TryDequeue(out var item); n--)
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogError(e); }
                }
            }
            internal void Drop() { while (queue.TryDequeue(out _)) { } }
        }
    }
}
