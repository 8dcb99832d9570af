// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction): persistent and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // One listener saved with the event, as a scene file holds it. A method of a UnityEngine.Object is kept
    // as (target, method name) so Instantiate re-points it at the copy; any other delegate is kept as it is.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object call;   // a UnityAction; typed object so Instantiate shares it instead of dropping it

        internal static PersistentCall From(Delegate call)
        {
            if (call == null) throw new ArgumentNullException(nameof(call));
            if (call.Target is Object obj && !call.Method.IsStatic && call.GetInvocationList().Length == 1)
                return new PersistentCall { target = obj, methodName = call.Method.Name };
            return new PersistentCall { call = call };
        }

        internal void Invoke(object[] args)
        {
            if (call is Delegate d)
            {
                // A destroyed Object behind the delegate is skipped, as Unity does.
                if (d.Target is Object o && o == null) return;
                Call(() => d.DynamicInvoke(args));
                return;
            }
            if (target == null || string.IsNullOrEmpty(methodName)) return;
            MethodInfo method = FindMethod(target.GetType(), methodName, args.Length == 0 ? Type.EmptyTypes : ArgTypes(args));
            if (method == null) throw new MissingMethodException(target.GetType().Name, methodName);
            Call(() => method.Invoke(target, args));
        }

        // Lets a listener's own exception reach the caller unwrapped.
        static void Call(Action invoke)
        {
            try { invoke(); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        static Type[] ArgTypes(object[] args)
        {
            var types = new Type[args.Length];
            for (int i = 0; i < args.Length; i++) types[i] = args[i]?.GetType();
            return types;
        }

        static MethodInfo FindMethod(Type type, string name, Type[] argTypes)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != argTypes.Length) continue;
                    bool ok = true;
                    for (int i = 0; i < ps.Length; i++)
                        if (argTypes[i] != null && !ps[i].ParameterType.IsAssignableFrom(argTypes[i])) ok = false;
                    if (ok) return m;
                }
            }
            return null;
        }
    }

    // Shared by UnityEvent and UnityEvent<T0>: persistent listeners first, then runtime listeners.
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> m_Calls;

        public int GetPersistentEventCount() => m_PersistentCalls == null ? 0 : m_PersistentCalls.Count;

        public void RemoveAllListeners() => m_Calls?.Clear();

        // Host API (a scene's wiring): adds a listener that is part of the saved event.
        protected void AddPersistent(Delegate call) => (m_PersistentCalls ??= new List<PersistentCall>()).Add(PersistentCall.From(call));

        protected void AddCall(Delegate call)
        {
            if (call == null) return;
            (m_Calls ??= new List<Delegate>()).Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            if (m_Calls == null || call == null) return;
            int i = m_Calls.IndexOf(call);
            if (i >= 0) m_Calls.RemoveAt(i);
        }

        protected void InvokePersistent(object[] args)
        {
            if (m_PersistentCalls == null) return;
            foreach (PersistentCall c in m_PersistentCalls.ToArray()) c?.Invoke(args);
        }

        // Runtime listeners added while invoking wait for the next Invoke.
        protected Delegate[] RuntimeCalls()
        {
            if (m_Calls == null || m_Calls.Count == 0) return Array.Empty<Delegate>();
            var live = new List<Delegate>();
            foreach (Delegate d in m_Calls)
                if (!(d.Target is Object o && o == null)) live.Add(d);
            return live.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void AddPersistentListener(UnityAction call) => AddPersistent(call);

        public void Invoke()
        {
            InvokePersistent(Array.Empty<object>());
            foreach (Delegate d in RuntimeCalls()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void AddPersistentListener(UnityAction<T0> call) => AddPersistent(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (Delegate d in RuntimeCalls()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
