// Stand-in for Unity's script runtime (headless): message look-up by reflection, coroutines, Invoke and the main-thread SynchronizationContext.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine.StandIn
{
    internal sealed class MessageTable
    {
        public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy;
        public MethodInfo OnApplicationQuit, OnApplicationPause, OnApplicationFocus;
    }

    internal enum CoroutinePhase
    {
        Update,
        FixedUpdate,
        EndOfFrame
    }

    internal sealed class InvokeEntry
    {
        public MonoBehaviour Target;
        public string Method;
        public float Time;
        public float Repeat;
    }

    // Runs continuations posted by `await` on the frame loop, once per frame.
    internal sealed class FrameSynchronizationContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> m_Queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

        public Thread OwnerThread;

        public override void Post(SendOrPostCallback d, object state)
        {
            m_Queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (OwnerThread == null || Thread.CurrentThread == OwnerThread)
            {
                d(state);
                return;
            }
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(s =>
                {
                    try { d(s); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, state);
                done.Wait();
                if (error != null) throw error;
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public void RunPending()
        {
            int count = m_Queue.Count;
            for (int i = 0; i < count && m_Queue.TryDequeue(out KeyValuePair<SendOrPostCallback, object> item); i++)
            {
                try
                {
                    item.Key(item.Value);
                }
                catch (Exception e)
                {
                    Debug.LogException(Engine.Unwrap(e));
                }
            }
        }
    }

    public static partial class Engine
    {
        private static readonly Dictionary<Type, MessageTable> s_Messages = new Dictionary<Type, MessageTable>();

        internal static MessageTable Messages(Behaviour b)
        {
            Type t = b.GetType();
            if (s_Messages.TryGetValue(t, out MessageTable table)) return table;
            table = new MessageTable
            {
                Awake = FindMethod(t, "Awake"),
                Start = FindMethod(t, "Start"),
                Update = FindMethod(t, "Update"),
                LateUpdate = FindMethod(t, "LateUpdate"),
                FixedUpdate = FindMethod(t, "FixedUpdate"),
                OnEnable = FindMethod(t, "OnEnable"),
                OnDisable = FindMethod(t, "OnDisable"),
                OnDestroy = FindMethod(t, "OnDestroy"),
                OnApplicationQuit = FindMethod(t, "OnApplicationQuit"),
                OnApplicationPause = FindMethod(t, "OnApplicationPause", typeof(bool)),
                OnApplicationFocus = FindMethod(t, "OnApplicationFocus", typeof(bool)),
            };
            s_Messages[t] = table;
            return table;
        }

        /// <summary>Finds an instance method by name on the type or its bases (any visibility) taking no parameters, or the given ones.</summary>
        internal static MethodInfo FindMethod(Type type, string name, params Type[] parameters)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != parameters.Length) continue;
                    bool ok = true;
                    for (int i = 0; i < ps.Length; i++)
                    {
                        if (ps[i].ParameterType != parameters[i]) { ok = false; break; }
                    }
                    if (ok) return m;
                }
            }
            return null;
        }

        // A method taking no parameter, or one parameter the value fits.
        private static MethodInfo FindMethodFor(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo noArgs = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
                    if (ps.Length == 0) noArgs = m;
                }
                if (noArgs != null) return noArgs;
            }
            return null;
        }

        // ---------------- coroutines ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static IEnumerator CallCoroutineMethod(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = FindMethodFor(mb.GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return (IEnumerator)CallMessage(mb, m, value);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner == owner && co.m_Routine == routine) Finish(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.m_Owner == owner) Finish(routine);
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner == owner && co.m_MethodName == methodName) Finish(co);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner == owner) Finish(co);
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Waiting = null;
            co.m_Stack.Clear();
        }

        // Runs the coroutine until its next yield and records what it waits for.
        private static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(Unwrap(e), co.m_Owner);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                co.m_Waiting = y;
                co.m_ResumeFrame = Time.frameCount + 1;
                switch (y)
                {
                    case CustomYieldInstruction _:
                        return;
                    case IEnumerator nested:
                        co.m_Waiting = null;
                        co.m_Stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        return;
                    case WaitForSeconds ws:
                        co.m_ResumeTime = Time.time + ws.m_Seconds;
                        return;
                    default:
                        return;
                }
            }
        }

        private static void ResumeCoroutines(CoroutinePhase phase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed)
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co, phase)) Step(co);
            }
        }

        private static bool Ready(Coroutine co, CoroutinePhase phase)
        {
            object w = co.m_Waiting;
            switch (w)
            {
                case WaitForEndOfFrame _:
                    return phase == CoroutinePhase.EndOfFrame;
                case WaitForFixedUpdate _:
                    return phase == CoroutinePhase.FixedUpdate;
            }
            if (phase != CoroutinePhase.Update) return false;
            switch (w)
            {
                case WaitForSeconds _:
                    return Time.time >= co.m_ResumeTime;
                case Coroutine other:
                    return other.m_Done;
                case AsyncOperation op:
                    return op.isDone;
                case CustomYieldInstruction cy:
                    if (Time.frameCount < co.m_ResumeFrame) return false;
                    try
                    {
                        return !cy.keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(Unwrap(e), co.m_Owner);
                        Finish(co);
                        return false;
                    }
                default:
                    return Time.frameCount >= co.m_ResumeFrame;
            }
        }

        // ---------------- Invoke ----------------

        internal static void AddInvoke(MonoBehaviour mb, string methodName, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { Target = mb, Method = methodName, Time = Time.time + Math.Max(0f, time), Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string methodName)
        {
            s_Invokes.RemoveAll(e => e.Target == mb && (methodName == null || e.Method == methodName));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string methodName)
        {
            return s_Invokes.Exists(e => e.Target == mb && (methodName == null || e.Method == methodName));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e)) continue;
                if (e.Target.m_Destroyed)
                {
                    s_Invokes.Remove(e);
                    continue;
                }
                if (Time.time < e.Time) continue;
                if (e.Repeat > 0f) e.Time += e.Repeat;
                else s_Invokes.Remove(e);
                MethodInfo m = FindMethod(e.Target.GetType(), e.Method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
                    continue;
                }
                object r = CallMessage(e.Target, m);
                if (r is IEnumerator routine && !e.Target.m_Destroyed && e.Target.gameObject.activeInHierarchy) StartCoroutine(e.Target, routine, e.Method);
            }
        }
    }
}
