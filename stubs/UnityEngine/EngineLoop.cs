// Stand-in for Unity's player loop (engine not rebuilt; stand-in-only API): keeps the live objects, sends the
// messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit),
// runs coroutines and end-of-frame destruction on a fixed 0.02 s clock, and loads the scenes the start registers.
// Frame order: clock, Start, FixedUpdate, (physics hook), Start, OnFrame, Update, coroutines (null, WaitForSeconds,
// other coroutines, AsyncOperation), LateUpdate, OnGUI, WaitForEndOfFrame coroutines, Destroy, scene loads, input reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit }
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_routines = new List<Coroutine>();
        static readonly List<(Object obj, double at)> s_destroys = new List<(Object, double)>();
        static readonly Dictionary<Type, MethodInfo[]> s_messages = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<string, (Action build, int index)> s_scenes = new Dictionary<string, (Action, int)>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_loads = new List<(string, LoadSceneMode, AsyncOperation)>();
        internal static int s_defer;
        static bool s_inFrame, s_loading, s_quitSent;
        static long s_pass;
        internal static Scene s_active;

        public static event Action OnFrame;
        public static bool QuitRequested { get; internal set; }

        // Hook for a physics stand-in (a partial file of this class may implement it); called after FixedUpdate.
        static partial void PhysicsStep();

        // ---------------- start-program API ----------------
        public static void RegisterScene(string name, Action build) => s_scenes[name] = (build, s_scenes.TryGetValue(name, out var o) ? o.index : s_scenes.Count);

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Frame()
        {
            if (s_inFrame) return;
            s_inFrame = true;
            try
            {
                Time.Advance();
                RunStarts();
                // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more
                // times per frame depending on how much time has passed.
                Broadcast(Msg.FixedUpdate);
                PhysicsStep();
                RunStarts();
                if (OnFrame != null)
                    foreach (Action a in OnFrame.GetInvocationList()) try { a(); } catch (Exception e) { Debug.LogException(e); }
                Broadcast(Msg.Update);
                ResumeRoutines(false);
                Broadcast(Msg.LateUpdate);
                // OnGUI is sent once per frame here, while Unity calls it several times per frame,
                // once for each GUI event such as Layout and Repaint.
                Broadcast(Msg.OnGUI);
                ResumeRoutines(true);
                // Pending Destroy calls are carried out here after OnGUI and the end-of-frame
                // coroutines, while Unity destroys them after the current Update loop and before
                // rendering.
                RunDestroys();
                s_objects.RemoveAll(g => g.m_destroyed);
                s_behaviours.RemoveAll(b => b.m_destroyed);
                s_routines.RemoveAll(c => c.done);
            }
            finally { s_inFrame = false; }
            RunLoads(true);
            Input.EndFrame();
        }

        // Make assets before adding components (or inside a scene builder): an Awake already sent cannot be undone.
        public static void MakeAsset(GameObject go)
        {
            MarkTree(go, true, null);
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (mb.m_awoken) Debug.LogWarning("EngineLoop.MakeAsset: " + mb + " already had Awake; make the asset before adding components.");
                mb.m_live = false;
                StopRoutines(mb, null);
            }
        }

        public static void Reset()
        {
            foreach (var go in s_objects.ToArray()) if (!go.m_destroyed && go.m_tf.m_parent == null) DestroyNow(go);
            s_objects.Clear(); s_behaviours.Clear(); s_startQueue.Clear(); s_routines.Clear(); s_destroys.Clear(); s_loads.Clear();
            s_defer = 0; s_inFrame = s_loading = s_quitSent = false; QuitRequested = false;
            s_active = default;
            SceneManager.ClearHandlers();
            Time.ResetClock();
            Resources.Clear();
            PlayerPrefs.Reload();
            Random.InitState(Random.DefaultSeed);
            Input.ResetAll();
            Application.targetFrameRate = -1;
        }

        // ---------------- registry ----------------
        internal static void Register(GameObject go) => s_objects.Add(go);
        internal static void Register(MonoBehaviour mb) => s_behaviours.Add(mb);

        internal static IEnumerable<GameObject> LiveObjects(bool includeInactive = false)
        {
            foreach (var go in s_objects.ToArray()) if (!go.m_destroyed && !go.m_asset && (includeInactive || go.activeInHierarchy)) yield return go;
        }
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive = false)
        {
            foreach (var go in LiveObjects(includeInactive))
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_comps) if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void MarkTree(GameObject go, bool? asset, bool? ddol)
        {
            if (asset.HasValue) go.m_asset = asset.Value;
            if (ddol.HasValue) go.m_ddol = ddol.Value;
            foreach (var c in go.m_tf.m_children) MarkTree(c.m_go, asset, ddol);
        }

        // ---------------- messages ----------------
        static MethodInfo[] Table(Type type)
        {
            lock (s_messages)
            {
                if (s_messages.TryGetValue(type, out var table)) return table;
                var names = Enum.GetNames(typeof(Msg));
                table = new MethodInfo[names.Length];
                for (int i = 0; i < names.Length; i++)
                    for (var t = type; t != null && t != typeof(MonoBehaviour) && table[i] == null; t = t.BaseType)
                        table[i] = t.GetMethod(names[i], Any, null, Type.EmptyTypes, null);
                return s_messages[type] = table;
            }
        }

        static void Send(MonoBehaviour mb, Msg msg)
        {
            var m = Table(mb.GetType())[(int)msg];
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (msg == Msg.Start && r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Broadcast(Msg msg)
        {
            foreach (var mb in s_behaviours.ToArray())
                if (mb.m_live && mb.m_started && !mb.m_destroyed && Table(mb.GetType())[(int)msg] != null) Send(mb, msg);
        }

        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(Any))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))))
                        return m;
                }
            return null;
        }

        // Calls a method by name (SendMessage, Invoke); returns false when there is no such method.
        internal static bool CallByName(MonoBehaviour mb, string name, object arg, bool allowArg)
        {
            var m = FindMethod(mb.GetType(), name, allowArg ? arg : null);
            if (m == null) return false;
            try { m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        // Brings a behaviour's state in line with its enabled flag and its object's activity: Awake once, OnEnable,
        // OnDisable, queueing Start. Does nothing for assets or while a scene builder runs.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (s_defer > 0 || mb.m_destroyed || mb.m_go == null || mb.m_go.m_asset) return;
            var go = mb.m_go;
            bool active = go.activeInHierarchy;
            if (!active) StopRoutines(mb, c => !c.isInvoke);
            if (active && !mb.m_awoken)
            {
                mb.m_awoken = true;
                Send(mb, Msg.Awake);
                if (mb.m_destroyed) return;
                active = go.activeInHierarchy;
            }
            bool want = active && mb.m_enabled && mb.m_awoken;
            if (want && !mb.m_live)
            {
                mb.m_live = true;
                if (!mb.m_started && !mb.m_startQueued) { mb.m_startQueued = true; s_startQueue.Add(mb); }
                Send(mb, Msg.OnEnable);
            }
            else if (!want && mb.m_live)
            {
                mb.m_live = false;
                Send(mb, Msg.OnDisable);
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            if (s_defer > 0 || go.m_asset) return;
            foreach (var c in go.m_comps.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
            foreach (var ch in go.m_tf.m_children.ToArray()) ActivateTree(ch.m_go);
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 1000 && s_startQueue.Count > 0; guard++)
            {
                var batch = s_startQueue.ToArray();
                s_startQueue.Clear();
                foreach (var mb in batch)
                {
                    mb.m_startQueued = false;
                    if (mb.m_destroyed || !mb.m_live || mb.m_started) continue;
                    mb.m_started = true;
                    Send(mb, Msg.Start);
                }
            }
        }

        // ---------------- destruction ----------------
        internal static void ScheduleDestroy(Object obj, float t) => s_destroys.Add((obj, Time.s_time + Math.Max(0f, t)));

        static void RunDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = s_destroys.FindAll(d => d.at <= Time.s_time + 1e-5);
                if (due.Count == 0) return;
                s_destroys.RemoveAll(d => d.at <= Time.s_time + 1e-5);
                foreach (var d in due) if (!d.obj.m_destroyed) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                void Walk(GameObject g) { all.Add(g); foreach (var c in g.m_tf.m_children.ToArray()) Walk(c.m_go); }
                Walk(go);
                foreach (var g in all) foreach (var c in g.m_comps.ToArray()) if (c is MonoBehaviour mb && mb.m_live) { mb.m_live = false; Send(mb, Msg.OnDisable); }
                foreach (var g in all) foreach (var c in g.m_comps.ToArray()) if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) Send(mb, Msg.OnDestroy);
                foreach (var g in all)
                {
                    foreach (var c in g.m_comps) { c.m_destroyed = true; if (c is MonoBehaviour mb) StopRoutines(mb, null); }
                    g.m_destroyed = true;
                }
                go.m_tf.m_parent?.m_children.Remove(go.m_tf);
                go.m_tf.m_parent = null;
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_live) { mb.m_live = false; Send(mb, Msg.OnDisable); }
                    if (mb.m_awoken) Send(mb, Msg.OnDestroy);
                    StopRoutines(mb, null);
                }
                c.m_go?.m_comps.Remove(c);
                c.m_destroyed = true;
            }
            else obj.m_destroyed = true;
        }

        // ---------------- coroutines ----------------
        internal static void StartRoutine(Coroutine c) { s_routines.Add(c); Step(c); }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in s_routines) if (c.owner == owner && !c.done && (match == null || match(c))) c.done = true;
        }
        internal static bool HasRoutine(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in s_routines) if (c.owner == owner && !c.done && match(c)) return true;
            return false;
        }

        // Runs a coroutine until its next wait; yielded IEnumerators run as nested routines.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;   // like Unity, a routine waiting on this one resumes at once
                        foreach (var r in s_routines.ToArray()) if (r.wait == c && !r.done && !r.owner.m_destroyed) Step(r);
                        return;
                    }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator sub) { c.stack.Push(sub); continue; }
                c.wait = y;
                c.yieldFrame = Time.frameCount;
                c.yieldPass = s_pass;
                if (y is WaitForSeconds w) c.resumeAt = Time.s_time + w.m_Seconds;
                return;
            }
        }

        static void ResumeRoutines(bool endOfFrame)
        {
            s_pass++;
            foreach (var c in s_routines.ToArray())
            {
                if (c.done || c.owner.m_destroyed) continue;
                bool ready;
                if (c.wait is WaitForEndOfFrame) ready = endOfFrame && c.yieldPass < s_pass;
                else if (endOfFrame) ready = false;
                else if (c.wait is Coroutine other) ready = other.done;
                else if (c.wait is AsyncOperation op) ready = op.isDone;
                else if (c.wait is WaitForSeconds) ready = c.yieldFrame < Time.frameCount && Time.s_time >= c.resumeAt - 1e-5;
                else ready = c.yieldFrame < Time.frameCount;
                if (ready) Step(c);
            }
        }

        // ---------------- scenes ----------------
        internal static bool HasScene(string name) => s_scenes.ContainsKey(name);
        internal static string SceneName(int index) { foreach (var kv in s_scenes) if (kv.Value.index == index) return kv.Key; return null; }

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode, bool async)
        {
            if (name == null || !s_scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            s_loads.Add((name, mode, async ? op : null));
            // Outside a frame, a synchronous load runs during this call, and inside a frame it
            // runs at that frame's end; Unity's LoadScene never finishes during the call itself
            // and completes in the next frame.
            if (!async && !s_inFrame && !s_loading) RunLoads(false);
            return op;
        }

        // At the end of a frame (or at once for LoadScene outside a frame): async loads reach 0.9 after one frame and
        // are activated at the next frame end if allowSceneActivation.
        static void RunLoads(bool frameEnd)
        {
            if (s_loading) return;
            var batch = s_loads.ToArray();
            s_loads.Clear();
            foreach (var l in batch)
            {
                if (l.op == null) { LoadNow(l.name, l.mode); continue; }
                if (!frameEnd || (l.op.m_progress >= 0.9f && !l.op.allowSceneActivation)) { s_loads.Add(l); continue; }
                if (l.op.m_progress < 0.9f) { l.op.m_progress = 0.9f; s_loads.Add(l); continue; }
                LoadNow(l.name, l.mode);
                l.op.Finish();
            }
        }

        static void LoadNow(string name, LoadSceneMode mode)
        {
            s_loading = true;
            try
            {
                if (mode == LoadSceneMode.Single)
                {
                    foreach (var go in s_objects.ToArray())
                        if (!go.m_destroyed && !go.m_asset && !go.m_ddol && go.m_tf.m_parent == null) DestroyNow(go);
                    s_active = new Scene(name, s_scenes[name].index);
                }
                s_defer++;
                try { s_scenes[name].build?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { s_defer--; }
                if (s_defer == 0) foreach (var mb in s_behaviours.ToArray()) Refresh(mb);
                SceneManager.RaiseLoaded(new Scene(name, s_scenes[name].index), mode);
            }
            finally { s_loading = false; }
            if (!s_inFrame) RunLoads(false);
        }

        internal static void Quit()
        {
            QuitRequested = true;
            if (s_quitSent) return;
            s_quitSent = true;
            foreach (var mb in s_behaviours.ToArray())
                if (mb.m_awoken && !mb.m_destroyed && mb.m_go != null && mb.m_go.activeInHierarchy) Send(mb, Msg.OnApplicationQuit);
        }
    }
}
