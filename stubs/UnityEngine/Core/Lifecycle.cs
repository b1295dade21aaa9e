// Stand-in for Unity: finding and calling the message methods (Awake, Update, ...) by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most derived instance method of that name taking paramCount parameters (-1: 0 or 1), any access level.</summary>
        internal static MethodInfo Find(Type type, string name, int paramCount = 0)
        {
            var key = (type, name, paramCount);
            if (s_cache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int n = m.GetParameters().Length;
                    if (n == paramCount || (paramCount < 0 && n <= 1))
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            s_cache[key] = found;
            return found;
        }

        /// <summary>Calls a parameterless message method if the type has one; exceptions are logged as Unity does.</summary>
        internal static object Call(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
            {
                return null;
            }
            return Invoke(m, target, null);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static Action MakeAction(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null || m.ReturnType != typeof(void))
            {
                return m == null ? null : () => m.Invoke(target, null);
            }
            return (Action)Delegate.CreateDelegate(typeof(Action), target, m);
        }

        internal static void Run(Action a)
        {
            try
            {
                a();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
