// Stand-in for the Unity engine: Instantiate copies objects the way Unity's serializer would (serialized fields, inner references remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Assembly engineAssembly = typeof(Object).Assembly;
		private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

#pragma warning disable SYSLIB0050
		internal static bool IsNonSerialized(FieldInfo f)
		{
			return (f.Attributes & FieldAttributes.NotSerialized) != 0;
		}

		internal static bool IsSerializableAttributed(Type t)
		{
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}
#pragma warning restore SYSLIB0050

		public static GameObject GameObjectOf(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null)
			{
				return go;
			}
			Component c = o as Component;
			return c == null ? null : c.gameObject;
		}

		public static Object Instantiate(Object original, Transform parent, bool worldSpace, bool setPose, Vector3 pos, Quaternion rot)
		{
			if (!original)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcGo = GameObjectOf(original);
			if (srcGo == null)
			{
				Object copy = CloneAsset(original);
				copy.name = original.name + "(Clone)";
				ScriptableObject so = copy as ScriptableObject;
				if (so != null)
				{
					so.Created();
				}
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			EngineLoop.creatingAssets++;
			try
			{
				root = CloneTree(srcGo, map);
			}
			finally
			{
				EngineLoop.creatingAssets--;
			}
			List<KeyValuePair<object, object>> pairs = new List<KeyValuePair<object, object>>(map);
			foreach (KeyValuePair<object, object> pair in pairs)
			{
				if (pair.Key is Component)
				{
					CopyFields(pair.Key, pair.Value, map, 0);
				}
			}
			root.name = srcGo.name + "(Clone)";
			Transform t = root.transform;
			Transform src = srcGo.transform;
			bool intoAsset = parent != null && parent.gameObject.isAsset;
			if (!intoAsset)
			{
				EngineLoop.Materialize(root, parent == null ? null : parent.root.gameObject.sceneData);
			}
			if (parent != null)
			{
				t.parentRef = parent;
				parent.children.Add(t);
				root.sceneData?.roots.Remove(root);
			}
			if (setPose)
			{
				t.position = pos;
				t.rotation = rot;
			}
			else if (parent == null || worldSpace)
			{
				t.position = src.position;
				t.rotation = src.rotation;
				Vector3 ls = src.lossyScale;
				Vector3 ps = parent == null ? new Vector3(1f, 1f, 1f) : parent.lossyScale;
				t.localScale = new Vector3(ps.x == 0f ? 0f : ls.x / ps.x, ps.y == 0f ? 0f : ls.y / ps.y, ps.z == 0f ? 0f : ls.z / ps.z);
			}
			t.MarkChanged();
			if (!intoAsset && root.activeInHierarchy)
			{
				EngineLoop.Activate(root);
			}
			object result;
			map.TryGetValue(original, out result);
			return (Object)result;
		}

		private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			bool rect = src.transform is RectTransform;
			GameObject g = rect ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			map[src] = g;
			map[src.transform] = g.transform;
			CopyFields(src, g, map, 0);
			g.hideFlags = src.hideFlags;
			CopyFields(src.transform, g.transform, map, 0);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.isDestroyed)
				{
					continue;
				}
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				g.AttachComponent(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cg = CloneTree(child.gameObject, map);
				cg.transform.parentRef = g.transform;
				g.transform.children.Add(cg.transform);
			}
			return g;
		}

		public static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			map[original] = copy;
			CopyFields(original, copy, map, 0);
			return copy;
		}

		private static bool HasAttribute(MemberInfo m, string name)
		{
			foreach (CustomAttributeData a in m.CustomAttributes)
			{
				string n = a.AttributeType.Name;
				if (n == name || n == name + "Attribute")
				{
					return true;
				}
			}
			return false;
		}

		// The fields Unity would serialize: engine types keep all their state; scripts keep public / [SerializeField] fields.
		internal static FieldInfo[] CopiedFields(Type type)
		{
			FieldInfo[] result;
			if (fieldCache.TryGetValue(type, out result))
			{
				return result;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (Cloner.IsNonSerialized(f) || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						continue;
					}
					if (t.Assembly == engineAssembly)
					{
						if (!f.IsInitOnly)
						{
							list.Add(f);
						}
					}
					else if (IsUserSerialized(f))
					{
						list.Add(f);
					}
				}
			}
			result = list.ToArray();
			fieldCache[type] = result;
			return result;
		}

		internal static bool IsUserSerialized(FieldInfo f)
		{
			if (Cloner.IsNonSerialized(f) || f.IsLiteral || f.IsInitOnly || f.IsStatic)
			{
				return false;
			}
			bool reference = HasAttribute(f, "SerializeReference");
			if (!f.IsPublic && !HasAttribute(f, "SerializeField") && !reference)
			{
				return false;
			}
			return reference || IsSerializableType(f.FieldType, 0);
		}

		internal static bool IsSerializableType(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
			{
				return true;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface || t == typeof(object))
			{
				return false;
			}
			if (t.IsArray)
			{
				return depth == 0 && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return depth == 0 && IsSerializableType(t.GetGenericArguments()[0], depth + 1);
			}
			if (t.Assembly == engineAssembly)
			{
				return true;
			}
			if (t.IsGenericTypeDefinition || t.Namespace != null && t.Namespace.StartsWith("System"))
			{
				return false;
			}
			return Cloner.IsSerializableAttributed(t) && !t.IsAbstract;
		}

		// As Unity's serializer does for a new script or asset: a serialized string, array, List or
		// [Serializable] class field that is still null gets an empty value (nested up to Unity's depth limit).
		internal static void FillSerializedDefaults(object target, int depth = 0)
		{
			if (depth > 7)
			{
				return;
			}
			for (Type t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object) && t.Assembly != engineAssembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (!IsUserSerialized(f) || HasAttribute(f, "SerializeReference") || f.GetValue(target) != null)
					{
						continue;
					}
					Type ft = f.FieldType;
					if (ft == typeof(string))
					{
						f.SetValue(target, string.Empty);
					}
					else if (ft.IsArray)
					{
						f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					}
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					{
						f.SetValue(target, Activator.CreateInstance(ft));
					}
					else if (!ft.IsValueType && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					{
						object value = Activator.CreateInstance(ft, true);
						FillSerializedDefaults(value, depth + 1);
						f.SetValue(target, value);
					}
				}
			}
		}

		public static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in CopiedFields(src.GetType()))
			{
				f.SetValue(dst, Copy(f.GetValue(src), map, depth + 1));
			}
		}

		private static object Copy(object value, Dictionary<object, object> map, int depth)
		{
			// A null field stays null in the copy; Unity's serializer turns a null string, array,
			// List or [Serializable] class field into an empty value.
			if (value == null)
			{
				return null;
			}
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			// Past depth 12 the value is shared rather than copied; Unity's serializer instead
			// stops at its own depth limit.
			if (t.IsPrimitive || t.IsEnum || value is string || value is decimal || value is Delegate || value is Type || value is MemberInfo || depth > 12)
			{
				return value is Delegate ? null : value;
			}
			if (t.IsValueType)
			{
				if (!HasReferences(t))
				{
					return value;
				}
				object box = RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(value, box, map, depth);
				return box;
			}
			// Plain objects are cloned once per Instantiate and reused through map, so shared
			// references and cycles survive; Unity's serializer gives each field of a
			// [Serializable] class without [SerializeReference] its own copy.
			object existing;
			if (map.TryGetValue(value, out existing))
			{
				return existing;
			}
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				map[value] = copy;
				foreach (object item in (IList)value)
				{
					if (!(item is Delegate))
					{
						copy.Add(Copy(item, map, depth + 1));
					}
				}
				return copy;
			}
			if (value is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				map[value] = copy;
				foreach (DictionaryEntry e in dict)
				{
					copy[Copy(e.Key, map, depth + 1)] = Copy(e.Value, map, depth + 1);
				}
				return copy;
			}
			if (t.Namespace != null && t.Namespace.StartsWith("System") || t.Assembly != engineAssembly && !Cloner.IsSerializableAttributed(t))
			{
				return value;
			}
			object clone = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);
			map[value] = clone;
			CopyFields(value, clone, map, depth);
			return clone;
		}

		private static readonly Dictionary<Type, bool> refCache = new Dictionary<Type, bool>();

		private static bool HasReferences(Type t)
		{
			bool result;
			if (refCache.TryGetValue(t, out result))
			{
				return result;
			}
			refCache[t] = false;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				Type ft = f.FieldType;
				if (!ft.IsValueType || !ft.IsPrimitive && !ft.IsEnum && HasReferences(ft))
				{
					result = true;
					break;
				}
			}
			refCache[t] = result;
			return result;
		}
	}
}
