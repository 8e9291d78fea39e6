// Stand-in for the Unity engine's player loop: object registry, script lifecycle and messages, coroutines, Invoke, deferred Destroy and level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static partial class Engine
    {
        internal static int assetMode;
        static int suspend;
        static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> assets = new List<GameObject>();
        internal static readonly List<Component> comps = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> delayed = new List<KeyValuePair<Object, float>>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static string pendingLevel;

        class Invocation { public MonoBehaviour b; public string name; public float at, repeat; }

        internal static void Register(GameObject go) { (go.isAsset ? assets : objects).Add(go); }

        internal static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.components.Add(c);
            if (!go.isAsset) comps.Add(c);
        }

        internal static void Reset()
        {
            // Loaded assets outlive a reset, as they outlive a scene: the game's singletons keep theirs.
            var all = new List<GameObject>(objects);
            foreach (var go in all) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            objects.Clear(); assets.Clear(); comps.Clear(); coroutines.Clear(); invokes.Clear();
            delayed.Clear(); doomed.Clear(); pending.Clear(); scenes.Clear();
            suspend = 0; assetMode = 0; pendingLevel = null;
            Physics.ResetState();
        }

        // ---- lifecycle ----

        internal static void RefreshTree(GameObject go)
        {
            if (go.isAsset || go.destroyed) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour) Refresh((MonoBehaviour)c);
            foreach (var ch in go.transform.children.ToArray()) RefreshTree(ch.gameObject);
        }

        static void Refresh(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (suspend > 0) { if (!pending.Contains(b)) pending.Add(b); return; }
            if (b.go.activeInHierarchy && !b.awoken) { b.awoken = true; Message(b, "Awake"); }
            if (b.destroyed) return;
            bool on = b.enabled && b.go.activeInHierarchy;
            if (on && !b.live) { b.live = true; Message(b, "OnEnable"); }
            else if (!on && b.live) { b.live = false; Message(b, "OnDisable"); }
            if (!b.go.activeInHierarchy) StopCoroutines(b, null, null);
        }

        internal static void Suspend() { suspend++; }

        internal static void Resume()
        {
            if (--suspend > 0) return;
            while (pending.Count > 0)
            {
                var list = pending.ToArray();
                pending.Clear();
                foreach (var b in list) Refresh(b);
            }
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n == (withArg ? 1 : 0)) { m = mi; break; }
                    if (n == 1 && m == null && withArg) m = mi;
                }
            if (m == null && withArg) m = FindMethod(type, name, false);
            return methods[key] = m;
        }

        // Calls a script method by name (a one-parameter one gets the argument when given); exceptions are logged, not thrown.
        internal static object Call(MonoBehaviour b, string name, object arg, bool withArg, out bool found)
        {
            var m = FindMethod(b.GetType(), name, withArg);
            found = m != null;
            if (m == null) return null;
            object[] args = null;
            var ps = m.GetParameters();
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                if (arg != null && !pt.IsInstanceOfType(arg) && arg is IConvertible && pt.IsPrimitive) arg = Convert.ChangeType(arg, pt);
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { LogException(b, name, e.InnerException); }
            catch (Exception e) { LogException(b, name, e); }
            return null;
        }

        internal static void LogException(object where, string what, Exception e)
        {
            Debug.LogError(e.GetType().Name + " in " + where.GetType().Name + "." + what + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static bool Message(MonoBehaviour b, string name, object arg = null, bool withArg = false)
        {
            bool found;
            var e = Call(b, name, arg, withArg, out found) as IEnumerator;
            if (e != null && !b.destroyed) StartCoroutine(b, e, name);
            return found;
        }

        internal static bool Send(GameObject go, string name, object arg, bool broadcast)
        {
            bool any = false;
            if (!go.activeInHierarchy) return false;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) any |= Message((MonoBehaviour)c, name, arg, arg != null);
            if (broadcast)
                foreach (var ch in go.transform.children.ToArray()) any |= Send(ch.gameObject, name, arg, true);
            return any;
        }

        internal static List<MonoBehaviour> Behaviours()
        {
            var r = new List<MonoBehaviour>();
            foreach (var c in comps) if (c is MonoBehaviour && !c.destroyed) r.Add((MonoBehaviour)c);
            return r;
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string method)
        {
            var c = new Coroutine { owner = b, method = method, root = routine };
            if (routine == null || b.destroyed || b.go.isAsset || !b.go.activeInHierarchy)
            {
                if (routine != null) Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
                c.done = true;
                return c;
            }
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    Finish(c);
                    foreach (var w in coroutines.ToArray()) if (w.waitFor == c) { w.waitFor = null; Advance(w); }
                    return;
                }
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { LogException(c.owner, c.method ?? "coroutine", ex); Finish(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                // A yielded WaitForEndOfFrame, like any value but an IEnumerator or Coroutine,
                // resumes no sooner than the next frame; Unity resumes it at the end of the same
                // frame.
                c.frame = Time.frameCount;
                c.waitUntil = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).seconds : -1f;
                c.waitFor = y as Coroutine;
                return;
            }
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        internal static void StopCoroutines(MonoBehaviour b, string method, IEnumerator routine)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == (object)b && (method == null || c.method == method) && (routine == null || c.root == routine)) Finish(c);
        }

        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { Finish(c); continue; }
                bool ready = c.waitFor != null ? c.waitFor.done : Time.frameCount > c.frame && Time.time >= c.waitUntil;
                if (ready) Advance(c);
            }
        }

        internal static void AddInvoke(MonoBehaviour b, string name, float time, float repeat)
        {
            invokes.Add(new Invocation { b = b, name = name, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour b, string name)
        {
            invokes.RemoveAll(i => i.b == (object)b && (name == null || i.name == name));
        }

        internal static bool IsInvoking(MonoBehaviour b, string name)
        {
            return invokes.Exists(i => i.b == (object)b && (name == null || i.name == name));
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.b.destroyed) { invokes.Remove(i); continue; }
                if (Time.time < i.at || !invokes.Contains(i)) continue;
                if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
                Message(i.b, i.name);
            }
        }

        // ---- the frame ----

        internal static void Step(float dt)
        {
            Time.Advance(dt);
            var bs = Behaviours();
            foreach (var b in bs) if (b.live && !b.destroyed && !b.started) { b.started = true; Message(b, "Start"); }
            foreach (var b in bs) if (b.live && !b.destroyed && b.started) Message(b, "Update");
            RunCoroutines();
            RunInvokes();
            foreach (var c in comps.ToArray()) { var a = c as Animation; if (a != null && !a.destroyed && a.enabled && !a.go.isAsset && a.go.activeInHierarchy) a.Advance(Time.deltaTime); }
            foreach (var b in bs) if (b.live && !b.destroyed && b.started) Message(b, "LateUpdate");
            // FixedUpdate runs here once per frame, after LateUpdate, and physics then steps by
            // the whole frame time; Unity runs FixedUpdate and its physics step on a fixed
            // timestep, zero or more times, before Update.
            foreach (var b in bs) if (b.live && !b.destroyed && b.started) Message(b, "FixedUpdate");
            Physics.Simulate(Time.deltaTime);
            Camera.UpdateVisibility();
            EndOfFrame();
            Input.EndFrame();
        }

        static void EndOfFrame()
        {
            for (int i = delayed.Count - 1; i >= 0; i--)
                if (Time.time >= delayed[i].Value) { doomed.Add(delayed[i].Key); delayed.RemoveAt(i); }
            while (doomed.Count > 0)
            {
                var list = doomed.ToArray();
                doomed.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            if (pendingLevel != null)
            {
                var name = pendingLevel;
                pendingLevel = null;
                LoadLevelNow(name);
            }
        }

        // ---- destroy ----

        internal static void DestroyLater(Object o, float t)
        {
            if (t > 0f) delayed.Add(new KeyValuePair<Object, float>(o, Time.time + t));
            else if (!doomed.Contains(o)) doomed.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            var go = o as GameObject;
            var comp = o as Component;
            if (go != null)
            {
                var mbs = go.Collect(typeof(MonoBehaviour), true, true);
                foreach (MonoBehaviour b in mbs) if (b.live && !b.destroyed) { b.live = false; Message(b, "OnDisable"); }
                foreach (MonoBehaviour b in mbs) if (b.awoken && !b.destroyed) Message(b, "OnDestroy");
                if (go.destroyed) return;
                var p = go.transform.parent;
                if (p != null) p.children.Remove(go.transform);
                Kill(go);
            }
            else if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                var b = comp as MonoBehaviour;
                if (b != null && b.live) { b.live = false; Message(b, "OnDisable"); }
                if (b != null && b.awoken && !b.destroyed) Message(b, "OnDestroy");
                KillComponent(comp);
            }
            else o.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (var ch in go.transform.children.ToArray()) Kill(ch.gameObject);
            foreach (var c in go.components.ToArray()) KillComponent(c);
            go.destroyed = true;
            (go.isAsset ? assets : objects).Remove(go);
        }

        static void KillComponent(Component c)
        {
            c.destroyed = true;
            if (!(c is Transform)) c.go.components.Remove(c);
            comps.Remove(c);
            var b = c as MonoBehaviour;
            if (b != null) { StopCoroutines(b, null, null); CancelInvoke(b, null); }
        }

        internal static void Keep(Object target)
        {
            var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go != null) go.kept = true;
        }

        // ---- finding ----

        internal static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || go.name != parts[0] || !go.activeInHierarchy || rooted && go.transform.parent != null) continue;
                if (parts.Length == 1) return go;
                var t = go.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        internal static Object[] FindObjectsOfType(Type type)
        {
            var r = new List<Object>();
            if (typeof(GameObject).IsAssignableFrom(type))
                foreach (var go in objects) { if (!go.destroyed && go.activeInHierarchy) r.Add(go); }
            else
                foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c) && c.go.activeInHierarchy) r.Add(c);
            return r.ToArray();
        }

        // ---- levels ----

        internal static void LoadLevelNow(string name)
        {
            int index = scenes.FindIndex(s => s.Key == name);
            if (index < 0) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); return; }
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.kept) DestroyNow(go);
            Application.loadedLevelName = name;
            Application.loadedLevel = index;
            Suspend();
            try { scenes[index].Value(); }
            catch (Exception e) { LogException(scenes[index].Value.Target ?? name, "build " + name, e); }
            finally { Resume(); }
            foreach (var b in Behaviours()) if (b.go.activeInHierarchy) Message(b, "OnLevelWasLoaded", index, true);
        }
    }
}
