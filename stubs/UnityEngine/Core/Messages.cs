// Stand-in for the Unity engine: finds the message methods (Awake, Update, ...) of scripts by reflection, cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	internal sealed class MessageSet
	{
		public MethodInfo Awake;
		public MethodInfo OnEnable;
		public MethodInfo Start;
		public MethodInfo Update;
		public MethodInfo LateUpdate;
		public MethodInfo FixedUpdate;
		public MethodInfo OnDisable;
		public MethodInfo OnDestroy;
		public MethodInfo OnApplicationQuit;
		public MethodInfo OnApplicationPause;
		public MethodInfo OnApplicationFocus;
	}

	internal static class Messages
	{
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<Type, MessageSet> cache = new Dictionary<Type, MessageSet>();
		private static readonly Dictionary<(Type, string), MethodInfo[]> named = new Dictionary<(Type, string), MethodInfo[]>();
		private static readonly Type[] noArgs = new Type[0];
		private static readonly Type[] boolArg = new Type[] { typeof(bool) };

		public static MessageSet Of(Type type)
		{
			MessageSet set;
			if (!cache.TryGetValue(type, out set))
			{
				set = new MessageSet();
				set.Awake = Find(type, "Awake", noArgs);
				set.OnEnable = Find(type, "OnEnable", noArgs);
				set.Start = Find(type, "Start", noArgs);
				set.Update = Find(type, "Update", noArgs);
				set.LateUpdate = Find(type, "LateUpdate", noArgs);
				set.FixedUpdate = Find(type, "FixedUpdate", noArgs);
				set.OnDisable = Find(type, "OnDisable", noArgs);
				set.OnDestroy = Find(type, "OnDestroy", noArgs);
				set.OnApplicationQuit = Find(type, "OnApplicationQuit", noArgs);
				set.OnApplicationPause = Find(type, "OnApplicationPause", boolArg);
				set.OnApplicationFocus = Find(type, "OnApplicationFocus", boolArg);
				cache[type] = set;
			}
			return set;
		}

		private static MethodInfo Find(Type type, string name, Type[] args)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, Flags, null, args, null);
				if (m != null && !m.IsAbstract && !m.ContainsGenericParameters)
				{
					return m;
				}
			}
			return null;
		}

		private static MethodInfo[] FindNamed(Type type, string name)
		{
			MethodInfo[] result;
			if (!named.TryGetValue((type, name), out result))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Flags))
					{
						if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length <= 1)
						{
							list.Add(m);
						}
					}
				}
				result = list.ToArray();
				named[(type, name)] = result;
			}
			return result;
		}

		// Calls a message and reports an exception as Unity does (logged, the frame goes on).
		public static object Call(Object target, MethodInfo method, params object[] args)
		{
			if (method == null)
			{
				return null;
			}
			try
			{
				return method.Invoke(target, args.Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Exception inner = e.InnerException ?? e;
				// When EngineLoop.RethrowExceptions is set, the exception thrown by the message
				// escapes to the caller with its original stack trace; Unity instead always logs
				// it and goes on.
				if (EngineLoop.RethrowExceptions)
				{
					ExceptionDispatchInfo.Capture(inner).Throw();
				}
				Debug.LogException(inner, target);
				return null;
			}
		}

		private static MethodInfo Pick(MethodInfo[] candidates, object value)
		{
			MethodInfo best = null;
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value)))
				{
					return m;
				}
				if (ps.Length == 0 && best == null)
				{
					best = m;
				}
			}
			return best;
		}

		// SendMessage: calls the method named methodName with value (or no argument); true when the target has it.
		public static bool SendTo(Object target, string methodName, object value)
		{
			MethodInfo m = Pick(FindNamed(target.GetType(), methodName), value);
			if (m == null)
			{
				return false;
			}
			Call(target, m, m.GetParameters().Length == 1 ? new object[] { value } : new object[0]);
			return true;
		}

		// Invoke / InvokeRepeating: a method without parameters.
		public static bool CallByName(Object target, string methodName)
		{
			foreach (MethodInfo m in FindNamed(target.GetType(), methodName))
			{
				if (m.GetParameters().Length == 0)
				{
					Call(target, m);
					return true;
				}
			}
			Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + methodName + " couldn't be called.");
			return false;
		}

		public static IEnumerator CallForEnumerator(Object target, string methodName, object value)
		{
			foreach (MethodInfo m in FindNamed(target.GetType(), methodName))
			{
				if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
				{
					continue;
				}
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0 && value == null)
				{
					return Call(target, m) as IEnumerator;
				}
				if (ps.Length == 1)
				{
					return Call(target, m, value) as IEnumerator;
				}
			}
			return null;
		}

		public static Type FindType(string name)
		{
			Type type = Type.GetType(name);
			if (type != null)
			{
				return type;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = a.GetType(name);
				if (type != null)
				{
					return type;
				}
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && t.Name == name)
					{
						return t;
					}
				}
			}
			return null;
		}
	}
}
