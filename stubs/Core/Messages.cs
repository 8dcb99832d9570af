// Stand-in for Unity's script messages (Unity engine): finds Awake, Update, OnTriggerEnter... by name at any access level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        // Per type and name: its methods without parameters or with one, most derived first.
        static readonly Dictionary<(Type, string), List<(MethodInfo m, Type param)>> s_Cache = new Dictionary<(Type, string), List<(MethodInfo, Type)>>();

        static List<(MethodInfo m, Type param)> Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out var found)) return found;
            found = new List<(MethodInfo, Type)>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] p = m.GetParameters();
                    if (p.Length < 2) found.Add((m, p.Length == 1 ? p[0].ParameterType : null));
                }
            return s_Cache[(type, name)] = found;
        }

        // With a value: the one-parameter method whose parameter accepts it, else one without parameters.
        // Without (or with null): one without parameters, else one with a parameter (null, or default for a value type).
        static (MethodInfo m, Type param) Pick(List<(MethodInfo m, Type param)> methods, object arg, bool hasArg)
        {
            (MethodInfo, Type) none = default, one = default;
            foreach (var c in methods)
            {
                if (c.param == null) { if (none.Item1 == null) none = c; }
                else if (one.Item1 == null && (arg == null || c.param.IsInstanceOfType(arg))) one = c;
            }
            return hasArg && arg != null ? (one.Item1 != null ? one : none) : (none.Item1 != null ? none : one);
        }

        // Calls the message if the behaviour has it; false when it has none. A method with one parameter gets
        // arg; exceptions are logged, as Unity does, and do not stop the caller.
        internal static bool Send(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
        {
            var (method, param) = Pick(Find(mb.GetType(), name), arg, hasArg);
            if (method == null) return false;
            try
            {
                object result = method.Invoke(mb, param != null ? new[] { arg } : null);
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }
    }
}
