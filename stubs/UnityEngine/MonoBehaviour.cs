// Stand-in for Unity's UnityEngine.MonoBehaviour, Coroutine and the yield instructions (engine not rebuilt):
// coroutines and Invoke run on the engine loop's clock (see EngineLoop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_live, m_started, m_startQueued;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null, false);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineLoop.FindMethod(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
            return Begin(r, methodName, false);
        }
        Coroutine Begin(IEnumerator routine, string method, bool invoke)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: routine is null"); return null; }
            if (m_destroyed || m_go == null || m_go.m_asset || (!invoke && !m_go.activeInHierarchy))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, root = routine, method = method, isInvoke = invoke };
            c.stack.Push(routine);
            EngineLoop.StartRoutine(c);
            return c;
        }

        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopRoutines(this, c => c.root == routine && !c.isInvoke);
        public void StopCoroutine(Coroutine routine) { if (routine != null) EngineLoop.StopRoutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) => EngineLoop.StopRoutines(this, c => c.method == methodName && !c.isInvoke);
        public void StopAllCoroutines() => EngineLoop.StopRoutines(this, c => !c.isInvoke);

        public void Invoke(string methodName, float time) => Begin(InvokeRoutine(methodName, time, -1f), methodName, true);
        /// <summary>
        /// repeatRate is not checked here: a negative rate runs the method once, as Invoke does,
        /// and zero runs it after every zero-second wait; Unity rejects rates of 0.00001 or less.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Begin(InvokeRoutine(methodName, time, repeatRate), methodName, true);
        public void CancelInvoke() => EngineLoop.StopRoutines(this, c => c.isInvoke);
        public void CancelInvoke(string methodName) => EngineLoop.StopRoutines(this, c => c.isInvoke && c.method == methodName);
        public bool IsInvoking() => EngineLoop.HasRoutine(this, c => c.isInvoke);
        public bool IsInvoking(string methodName) => EngineLoop.HasRoutine(this, c => c.isInvoke && c.method == methodName);
        IEnumerator InvokeRoutine(string methodName, float time, float rate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                if (!EngineLoop.CallByName(this, methodName, null, false))
                    Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                if (rate < 0f) yield break;
                yield return new WaitForSeconds(rate);
            }
        }
    }

    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string method;
        internal bool isInvoke, done;
        internal object wait;
        internal double resumeAt;
        internal int yieldFrame;
        internal long yieldPass;
        internal Coroutine() { }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed partial class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_Until - 1e-5f;
                if (!wait) m_Until = -1f;
                return wait;
            }
        }
        public override void Reset() { m_Until = -1f; }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        internal float m_progress;
        public bool isDone => m_done;
        public float progress => m_progress;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Finish()
        {
            m_done = true; m_progress = 1f;
            try { completed?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
