// Stand-in of the Unity engine: object model messages, coroutines and the frame loop (host API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public static class StandIn
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> starts = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Tick(float deltaTime)
        {
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Time.fixedDeltaTime = Time.deltaTime;
            Time.frameCount++;

            SceneManager.RunPending();

            while (starts.Count > 0)
            {
                Behaviour[] due = starts.ToArray();
                starts.Clear();
                foreach (Behaviour b in due)
                {
                    b.startQueued = false;
                    if (b.destroyed || b.started || !b.enabledState || Doomed(b)) continue;
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
                }
            }

            // FixedUpdate runs exactly once per frame, with fixedDeltaTime set to this frame's
            // scaled delta, whereas Unity runs it zero or more times per frame at a fixed step.
            SendToAll("FixedUpdate");
            Networking.NetworkServer.Pump();
            SendToAll("Update");

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner.destroyed) co.done = true;
                if (!co.done && Ready(co)) Step(co);
            }
            coroutines.RemoveAll(co => co.done);

            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > Time.time) continue;
                invokes.Remove(inv);
                if (!inv.owner.destroyed) Send(inv.owner, inv.method);
            }

            SendToAll("LateUpdate");

            while (destroys.Exists(d => d.at <= Time.time))
                foreach (var d in destroys.ToArray())
                {
                    if (d.at > Time.time) continue;
                    destroys.Remove(d);
                    DestroyNow(d.obj);
                }
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) if (go.tf.parentT == null) DestroyNow(go);
            objects.Clear();
            starts.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            SceneManager.Clear();
            Resources.Clear();
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
        }

        static void SendToAll(string message)
        {
            var due = new List<Behaviour>();
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is Behaviour b) due.Add(b);
            foreach (Behaviour b in due) if (b.started && b.enabledState && !b.destroyed) Send(b, message);
        }

        static bool Doomed(Component c)
        {
            if (c.doomed) return true;
            for (Transform t = c.go.tf; t != null; t = t.parentT) if (t.go.doomed) return true;
            return false;
        }

        internal static object Send(Component target, string message)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, message)] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        internal static void Activate(Behaviour b)
        {
            if (b.destroyed || !b.go.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (!b.enabledSelf || b.enabledState || b.destroyed || !b.go.activeInHierarchy) return;
            b.enabledState = true;
            Send(b, "OnEnable");
            if (!b.started && !b.startQueued)
            {
                b.startQueued = true;
                starts.Add(b);
            }
        }

        internal static void Deactivate(Behaviour b, bool stopCoroutines)
        {
            if (b.enabledState)
            {
                b.enabledState = false;
                Send(b, "OnDisable");
            }
            if (stopCoroutines && b is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal static void Propagate(GameObject go, bool active)
        {
            if (go.asset) return;
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b)
                {
                    if (active) Activate(b);
                    else Deactivate(b, true);
                }
            foreach (Transform k in go.tf.kids.ToArray()) if (k.go.activeSelf) Propagate(k.go, active);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                go.Collect(all);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray()) if (c is Behaviour b) Deactivate(b, true);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray()) if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
                go.tf.parentT?.kids.Remove(go.tf);
                go.tf.parentT = null;
                foreach (GameObject g in all)
                {
                    objects.Remove(g);
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
            }
            else if (obj is Component comp)
            {
                // Destroying a Transform is silently ignored here, whereas Unity logs an error
                // that it is not allowed.
                if (comp is Transform) return;
                if (comp is Behaviour b)
                {
                    Deactivate(b, true);
                    if (b.awoken) Send(b, "OnDestroy");
                }
                comp.go.components.Remove(comp);
                comp.destroyed = true;
            }
            else obj.destroyed = true;
        }

        internal static void Step(Coroutine co)
        {
            co.frame = Time.frameCount;
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.done = true;
                return;
            }
            co.wait = co.routine.Current;
            if (co.wait is WaitForSeconds w) co.until = Time.time + w.seconds;
            else if (co.wait is WaitForSecondsRealtime r) co.until = Time.realtimeSinceStartup + r.seconds;
        }

        static bool Ready(Coroutine co)
        {
            if (co.frame >= Time.frameCount) return false;
            if (co.wait is WaitForSeconds) return Time.time >= co.until;
            if (co.wait is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= co.until;
            if (co.wait is Coroutine inner) return inner.done;
            if (co.wait is WWW www) return www.isDone;
            // Any other yielded value, such as an IEnumerator, WaitForEndOfFrame or
            // WaitForFixedUpdate, resumes on the next frame; Unity would run a yielded enumerator
            // as a nested coroutine and resume the others at their own points.
            return true;
        }
    }
}
