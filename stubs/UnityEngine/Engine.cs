// Stand-in for the Unity engine (not Unity itself): the player loop the host drives, one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        public const float FrameTime = 1f / 30f;
        public const float FixedStep = 0.02f;

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<Action> s_posted = new List<Action>();
        static readonly List<(MonoBehaviour owner, string method, float time)> s_invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        static float s_fixedAccumulator;

        internal static void Register(GameObject go)
        {
            go.m_registered = true;
            s_objects.Add(go);
        }

        /// <summary>Scene objects in hierarchy order: roots in creation order, each depth first.</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject root in s_objects.Where(o => o.transform.parent == null && !o.m_destroyed).ToList())
                foreach (GameObject g in root.SelfAndDescendants())
                    if (!g.m_destroyed) yield return g;
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            s_behaviours.Add(mb);
            if (mb.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                CallMessage(mb, "Awake", null, false);
            }
            if (mb.isActiveAndEnabled && !mb.m_destroyed)
            {
                CallMessage(mb, "OnEnable", null, false);
                if (!mb.m_started && !s_pendingStart.Contains(mb)) s_pendingStart.Add(mb);
            }
        }

        internal static HashSet<MonoBehaviour> ActiveBehaviours(GameObject go)
        {
            var set = new HashSet<MonoBehaviour>();
            if (!go.m_registered) return set;
            foreach (GameObject g in go.SelfAndDescendants())
                foreach (Component c in g.m_components)
                    if (c is MonoBehaviour mb && !mb.m_destroyed && mb.isActiveAndEnabled) set.Add(mb);
            return set;
        }

        internal static void ActivationChanged(GameObject go, HashSet<MonoBehaviour> before)
        {
            if (!go.m_registered) return;
            var after = new List<MonoBehaviour>();
            foreach (GameObject g in go.SelfAndDescendants().ToList())
                foreach (Component c in g.m_components.ToList())
                    if (c is MonoBehaviour mb && !mb.m_destroyed)
                    {
                        if (g.activeInHierarchy && !mb.m_awoken) { Wake(mb); continue; }
                        if (mb.isActiveAndEnabled && !before.Contains(mb)) Wake(mb);
                    }
            foreach (MonoBehaviour mb in before)
                if (!mb.isActiveAndEnabled)
                {
                    CallMessage(mb, "OnDisable", null, false);
                    StopCoroutines(mb, c => true);
                }
        }

        internal static void EnabledChanged(Behaviour b, bool wasActive)
        {
            if (!(b is MonoBehaviour mb) || !mb.gameObject.m_registered) return;
            if (!wasActive && mb.isActiveAndEnabled) Wake(mb);
            else if (wasActive && !mb.isActiveAndEnabled) CallMessage(mb, "OnDisable", null, false);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == argCount);
            s_methods[key] = m;
            return m;
        }

        /// <summary>Calls a message on a script, the way Unity does: by name, any access; an exception is printed.</summary>
        internal static bool CallMessage(MonoBehaviour mb, string name, object arg, bool argOptional)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 1);
            object[] args = new[] { arg };
            if (m == null || (arg == null && argOptional && FindMethod(mb.GetType(), name, 0) != null))
            {
                m = FindMethod(mb.GetType(), name, 0);
                args = null;
            }
            if (m == null) return false;
            try
            {
                object result = m.Invoke(mb, args);
                if (result is IEnumerator e && m.ReturnType == typeof(IEnumerator)) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException ex)
            {
                LogException(ex.InnerException ?? ex);
            }
            return true;
        }

        internal static void LogException(Exception ex)
        {
            string where = ex.StackTrace == null ? "" : ex.StackTrace.Split('\n')[0].Trim();
            Debug.Write(ex.GetType().Name + ": " + ex.Message + " " + where);
        }

        static void Broadcast(string name, object arg = null)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToList())
                if (!mb.m_destroyed && mb.isActiveAndEnabled && (name != "Update" && name != "LateUpdate" && name != "FixedUpdate" || mb.m_started))
                    CallMessage(mb, name, arg, false);
        }

        internal static void SendApplicationMessage(string name, bool value) { Broadcast(name, value); }

        internal static void Post(Action action) { s_posted.Add(action); }

        // ---- the frame ----

        internal static void RunFrame()
        {
            // Without captureFramerate, each frame advances by a fixed 1/30 s however long it
            // really took, whereas Unity uses the measured frame time. With captureFramerate set,
            // both use 1/captureFramerate.
            float dt = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : FrameTime;
            Time.Advance(dt);

            foreach (Action a in s_posted.ToList()) { s_posted.Remove(a); Guard(a); }
            RunStarts();

            s_fixedAccumulator += Time.deltaTime;
            while (s_fixedAccumulator >= FixedStep - 1e-5f)
            {
                s_fixedAccumulator -= FixedStep;
                Broadcast("FixedUpdate");
                Guard(() => Physics.Step(FixedStep));
            }

            Broadcast("Update");
            RunInvokes();
            RunCoroutines();
            Guard(() => Animation.UpdateAll(Time.deltaTime));
            Broadcast("LateUpdate");
            GUI.RunPass(s_behaviours.Where(b => !b.m_destroyed && b.isActiveAndEnabled && b.m_started).ToList());
            FlushDestroyed();
            Input.EndFrame();
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception ex) { LogException(ex); }
        }

        static void RunStarts()
        {
            while (s_pendingStart.Count > 0)
            {
                MonoBehaviour mb = s_pendingStart[0];
                s_pendingStart.RemoveAt(0);
                if (mb.m_destroyed || mb.m_started || !mb.isActiveAndEnabled) continue;
                mb.m_started = true;
                CallMessage(mb, "Start", null, false);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (!s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
        }

        static void FlushDestroyed()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object o = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                foreach (GameObject g in go.SelfAndDescendants().Reverse().ToList())
                {
                    foreach (Component c in g.m_components.ToList()) DestroyComponent(c);
                    g.m_destroyed = true;
                    s_objects.Remove(g);
                }
                if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here. Unity also leaves it in place,
                // but it logs an error saying to destroy the GameObject instead.
                if (c is Transform) return;
                DestroyComponent(c);
                c.gameObject.m_components.Remove(c);
            }
            else obj.m_destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && !mb.m_destroyed)
            {
                if (mb.isActiveAndEnabled) CallMessage(mb, "OnDisable", null, false);
                if (mb.m_awoken) CallMessage(mb, "OnDestroy", null, false);
                StopCoroutines(mb, x => true);
                CancelInvoke(mb, null);
                s_behaviours.Remove(mb);
                s_pendingStart.Remove(mb);
            }
            c.m_destroyed = true;
        }

        // ---- invoke ----

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            s_invokes.Add((owner, method, Time.time + delay));
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (var inv in s_invokes.ToList())
            {
                if (Time.time < inv.time || !s_invokes.Contains(inv)) continue;
                s_invokes.Remove(inv);
                if (inv.owner.m_destroyed) continue;
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called."); continue; }
                try { m.Invoke(inv.owner, null); }
                catch (TargetInvocationException ex) { LogException(ex.InnerException ?? ex); }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var co = new Coroutine { m_owner = owner, m_method = method };
            co.m_stack.Push(routine);
            if (!owner.isActiveAndEnabled && !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return co;
            }
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_coroutines.Where(c => c.m_owner == (object)owner && which(c)).ToList())
            {
                c.m_done = true;
                s_coroutines.Remove(c);
            }
        }

        static bool Waiting(Coroutine co)
        {
            switch (co.m_wait)
            {
                case null: return false;
                case WaitForSeconds _: return Time.time < co.m_waitUntil;
                case Coroutine other: return !other.m_done;
                case IEnumerator e when e is CustomYieldInstruction cy: return cy.keepWaiting;
                // Any other yielded value resumes at the next frame's coroutine pass, after
                // Update. Unity resumes WaitForEndOfFrame at the end of the current frame and
                // WaitForFixedUpdate after the next fixed step.
                default: return false;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in s_coroutines.ToList())
            {
                if (co.m_done || co.m_owner.m_destroyed) { s_coroutines.Remove(co); continue; }
                if (Waiting(co)) continue;
                Step(co);
            }
        }

        static void Step(Coroutine co)
        {
            while (co.m_stack.Count > 0)
            {
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex)
                {
                    LogException(ex);
                    more = false;
                    co.m_stack.Clear();
                    break;
                }
                if (!more) { co.m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.m_stack.Push(nested); continue; }
                co.m_wait = y;
                if (y is WaitForSeconds w) co.m_waitUntil = Time.time + w.m_Seconds;
                if (y is CustomYieldInstruction cy && !cy.keepWaiting) co.m_wait = null;
                return;
            }
            co.m_done = true;
            s_coroutines.Remove(co);
        }
    }
}
