// Part of the Unity engine stand-in (not a Unity API): Unity's messages by name. A script's Awake, Update,
// SendMessage target or Invoke target is found by reflection at any access level, base classes included.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityStandIn
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo Find(Type type, string name, int parameters)
        {
            if (cache.TryGetValue((type, name, parameters), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(UnityEngine.Object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters && !x.ContainsGenericParameters);
            return cache[(type, name, parameters)] = m;
        }

        // Calls the named method with the value if it takes one (else without it); logs, as Unity does,
        // an exception it throws, and a missing receiver when one is required.
        internal static object Call(object target, string name, object value, bool required)
        {
            var m = value != null ? Find(target.GetType(), name, 1) ?? Find(target.GetType(), name, 0) : Find(target.GetType(), name, 0);
            if (m == null)
            {
                if (required) UnityEngine.Debug.LogError($"{target.GetType().Name}.{name} couldn't be called: no such method.");
                return null;
            }
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { UnityEngine.Debug.LogException(e); }
            return null;
        }

        internal static void Send(UnityEngine.MonoBehaviour target, string name, object value) => Call(target, name, value, false);
    }
}
