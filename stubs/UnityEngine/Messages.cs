// Stand-in for the engine's message dispatch (UnityEngine): script methods found by name, private ones in base types too.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

		// The parameterless method of that name, most derived first.
		internal static MethodInfo Find(Type type, string name)
		{
			MethodInfo m;
			if (s_Cache.TryGetValue((type, name), out m))
			{
				return m;
			}
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(Flags))
				{
					if (mi.Name == name && mi.GetParameters().Length == 0 && !mi.IsGenericMethodDefinition)
					{
						m = mi;
						break;
					}
				}
			}
			s_Cache[(type, name)] = m;
			return m;
		}

		// Calls a parameterless message; exceptions are logged as the engine does. Returns the method's result.
		internal static object Call(Object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
			{
				return null;
			}
			return Invoke(m, target, null);
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		// Invokes a method by name with these arguments (or with none, if only a parameterless one exists); returns whether found.
		internal static bool Send(Component target, string methodName, params object[] args)
		{
			if (target == null)
			{
				return false;
			}
			args = args ?? new object[0];
			MethodInfo fallback = null;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(Flags))
				{
					if (mi.Name != methodName || mi.IsGenericMethodDefinition)
					{
						continue;
					}
					ParameterInfo[] ps = mi.GetParameters();
					if (ps.Length == 0 && fallback == null)
					{
						fallback = mi;
					}
					if (ps.Length == args.Length && Fits(ps, args))
					{
						Invoke(mi, target, args);
						return true;
					}
				}
			}
			if (fallback != null)
			{
				Invoke(fallback, target, null);
				return true;
			}
			return false;
		}

		static bool Fits(ParameterInfo[] ps, object[] args)
		{
			for (int i = 0; i < ps.Length; i++)
			{
				Type pt = ps[i].ParameterType;
				if (args[i] == null ? (pt.IsValueType && Nullable.GetUnderlyingType(pt) == null) : !pt.IsInstanceOfType(args[i]))
				{
					return false;
				}
			}
			return true;
		}
	}
}
