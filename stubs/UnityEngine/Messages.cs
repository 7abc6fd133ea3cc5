// Stand-in for Unity's message dispatch: calls a script's method by name (Awake, Update, SendMessage, Invoke...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		// The script's own methods of that name, most derived first; the engine's base classes hold none.
		static MethodInfo[] Methods(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t.Assembly != typeof(Messages).Assembly; t = t.BaseType)
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
			return cache[(type, name)] = list.ToArray();
		}

		internal static bool Has(Component c, string name) { return Methods(c.GetType(), name).Length > 0; }

		// Calls the method (with the value when it takes one) and returns its result; a script's exception is logged, as Unity does.
		internal static object Call(Component c, string name, object value)
		{
			MethodInfo[] ms = Methods(c.GetType(), name);
			if (ms.Length == 0) return null;
			MethodInfo m = ms.FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1)) ?? ms[0];
			ParameterInfo[] ps = m.GetParameters();
			object arg = ps.Length == 0 ? null : value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null);
			try { return m.Invoke(c, ps.Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Engine.Report(e.InnerException); return null; }
		}

		internal static bool Send(Component c, string name, object value)
		{
			if (!Has(c, name)) return false;
			Call(c, name, value);
			return true;
		}
	}
}
