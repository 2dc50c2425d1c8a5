using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace LanleTix
{
	/// <summary>
	/// Extension methods shared by the whole game. Null checks follow the engine's rule: a destroyed
	/// engine object counts as null.
	/// </summary>
	public static partial class Extensions
	{
		public static bool IsNull(this object obj)
		{
			if (obj is UnityEngine.Object unityObject)
			{
				return unityObject == null;
			}

			return obj == null;
		}

		public static bool IsNotNull(this object obj)
		{
			return !obj.IsNull();
		}

		public static bool IsNot<T>(this object obj)
		{
			return !(obj is T);
		}

		public static void SetActiveWithNullCheck(this GameObject gameObject, bool active)
		{
			if (gameObject != null)
			{
				gameObject.SetActive(active);
			}
		}

		public static Vector3 With(this Vector3 vector, float? x = null, float? y = null, float? z = null)
		{
			return new Vector3(x ?? vector.x, y ?? vector.y, z ?? vector.z);
		}

		public static Vector2 With(this Vector2 vector, float? x = null, float? y = null)
		{
			return new Vector2(x ?? vector.x, y ?? vector.y);
		}

		public static Color With(this Color color, float? r = null, float? g = null, float? b = null, float? a = null)
		{
			return new Color(r ?? color.r, g ?? color.g, b ?? color.b, a ?? color.a);
		}

		public static float MaxComponent(this Vector3 vector)
		{
			return Mathf.Max(vector.x, Mathf.Max(vector.y, vector.z));
		}

		public static void ExtractXZ(this Vector3 vector, out float x, out float z)
		{
			x = vector.x;
			z = vector.z;
		}

		public static Vector3 RotatePointAroundPivot(this Vector3 point, Vector3 pivot, Vector3 angles)
		{
			return Quaternion.Euler(angles) * (point - pivot) + pivot;
		}

		public static bool Approximately(this Vector3 a, Vector3 b)
		{
			return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y) && Mathf.Approximately(a.z, b.z);
		}

		public static bool Approximately(this Vector2 a, Vector2 b)
		{
			return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y);
		}

		public static bool Approximately(this Quaternion a, Quaternion b)
		{
			return Mathf.Approximately(Mathf.Abs(Quaternion.Dot(a, b)), 1f);
		}

		/// <summary>
		/// Compares the rotation with the one given as Euler angles.
		/// </summary>
		public static bool Approximately(this Quaternion a, Vector3 eulerAngles)
		{
			return a.Approximately(Quaternion.Euler(eulerAngles));
		}

		/// <summary>
		/// Maps value from the range [fromMin, fromMax] to [toMin, toMax], linearly and unclamped.
		/// </summary>
		public static float RemapValue(this float value, float fromMin, float fromMax, float toMin, float toMax)
		{
			if (Mathf.Approximately(fromMax, fromMin))
			{
				return toMin;
			}

			return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
		}

		public static float RoundedToTheNearestTenth(this float value)
		{
			return Mathf.Round(value * 10f) / 10f;
		}

		public static int SetBitToInt(this int value, int bit, bool set)
		{
			return set ? value | (1 << bit) : value & ~(1 << bit);
		}

		/// <summary>
		/// Value of the highest flag set, 0 when none is set.
		/// </summary>
		public static int GetMaxFlag<T>(this T flags) where T : struct, Enum
		{
			long value = Convert.ToInt64(flags);
			int max = 0;
			for (int bit = 0; bit < 31; bit++)
			{
				if ((value & (1L << bit)) != 0)
				{
					max = 1 << bit;
				}
			}

			return max;
		}

		public static string FormatColor(this string text, string hexColor)
		{
			return string.Format("<color=#{0}>{1}</color>", hexColor.TrimStart('#'), text);
		}

		public static string FormatColor(this string text, Color color)
		{
			return text.FormatColor(ColorUtility.ToHtmlStringRGBA(color));
		}

		public static bool IsNullOrEmpty(this string text)
		{
			return string.IsNullOrEmpty(text);
		}

		public static bool IsNotNullOrEmpty(this string text)
		{
			return !string.IsNullOrEmpty(text);
		}

		public static bool IsNotEmpty(this string text)
		{
			return !string.IsNullOrEmpty(text);
		}

		public static string Truncate(this string text, int maxLength)
		{
			if (string.IsNullOrEmpty(text) || text.Length <= maxLength)
			{
				return text;
			}

			return text.Substring(0, maxLength);
		}

		public static string ToTitleCase(this string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text.ToLowerInvariant());
		}

		/// <summary>
		/// Lower-case hexadecimal MD5 of the text's UTF-8 bytes.
		/// </summary>
		public static string MD5(this string text)
		{
			using (var md5 = System.Security.Cryptography.MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
				var builder = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
				{
					builder.Append(b.ToString("x2"));
				}

				return builder.ToString();
			}
		}

		public static T RandomElement<T>(this IEnumerable<T> collection)
		{
			var list = collection as IList<T> ?? new List<T>(collection);
			if (list.Count == 0)
			{
				return default(T);
			}

			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		/// <summary>
		/// Picks an element with a chance proportional to its weight; elements of weight 0 or less are
		/// never picked.
		/// </summary>
		public static T RandomElementWeighted<T>(this IEnumerable<T> collection, Func<T, float> weight)
		{
			var list = new List<T>(collection);
			float total = 0f;
			foreach (T element in list)
			{
				total += Mathf.Max(0f, weight(element));
			}

			if (total <= 0f)
			{
				return list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : default(T);
			}

			float roll = UnityEngine.Random.Range(0f, total);
			T last = default(T);
			foreach (T element in list)
			{
				float w = Mathf.Max(0f, weight(element));
				if (w <= 0f)
				{
					continue;
				}

				last = element;
				if (roll < w)
				{
					return element;
				}

				roll -= w;
			}

			return last;
		}

		public static void Shuffle<T>(this IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T temp = list[i];
				list[i] = list[j];
				list[j] = temp;
			}
		}

		public static List<T> GetCopy<T>(this List<T> list)
		{
			return list == null ? null : new List<T>(list);
		}

		public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
		{
			return collection == null || collection.Count == 0;
		}

		public static void AddDistinct<T>(this List<T> list, T item)
		{
			if (!list.Contains(item))
			{
				list.Add(item);
			}
		}

		public static void AddRangeDistinct<T>(this List<T> list, IEnumerable<T> items)
		{
			foreach (T item in items)
			{
				list.AddDistinct(item);
			}
		}

		public static int IndexOf<T>(this IReadOnlyList<T> list, T item)
		{
			var comparer = EqualityComparer<T>.Default;
			for (int i = 0; i < list.Count; i++)
			{
				if (comparer.Equals(list[i], item))
				{
					return i;
				}
			}

			return -1;
		}

		public static bool IndexWithinRange<T>(this IList<T> list, int index)
		{
			return list != null && index >= 0 && index < list.Count;
		}

		/// <summary>
		/// Moves index to the next element, back to the first after the last.
		/// </summary>
		public static void IncrementIndexLooped<T>(this IList<T> list, ref int index)
		{
			if (list.Count == 0)
			{
				index = 0;
				return;
			}

			index = (index + 1) % list.Count;
		}

		/// <summary>
		/// Adds every value of other to the value under the same key, inserting missing keys.
		/// </summary>
		public static void Add<TKey>(this Dictionary<TKey, float> target, Dictionary<TKey, float> other)
		{
			if (other == null)
			{
				return;
			}

			foreach (var pair in other)
			{
				target.TryGetValue(pair.Key, out float current);
				target[pair.Key] = current + pair.Value;
			}
		}

		/// <summary>
		/// A deep copy: fields, lists, arrays and dictionaries are copied; engine objects (assets,
		/// components) stay shared references.
		/// </summary>
		public static T CopyObject<T>(this T obj)
		{
			return (T)DeepCopy(obj, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
		}

		private static object DeepCopy(object source, Dictionary<object, object> copies)
		{
			if (source == null)
			{
				return null;
			}

			Type type = source.GetType();
			if (type.IsPrimitive || type.IsEnum || source is string || source is decimal || source is UnityEngine.Object || source is Delegate || source is Type)
			{
				return source;
			}

			if (!type.IsValueType && copies.TryGetValue(source, out object existing))
			{
				return existing;
			}

			if (source is Array array)
			{
				Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
				copies[source] = arrayCopy;
				for (int i = 0; i < array.Length; i++)
				{
					arrayCopy.SetValue(DeepCopy(array.GetValue(i), copies), i);
				}

				return arrayCopy;
			}

			object copy = type.IsValueType ? source : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			if (!type.IsValueType)
			{
				copies[source] = copy;
			}

			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					field.SetValue(copy, DeepCopy(field.GetValue(source), copies));
				}
			}

			return copy;
		}

		public static void SetLayerRecursive(this GameObject gameObject, int layer, params int[] ignoredLayers)
		{
			if (ignoredLayers == null || Array.IndexOf(ignoredLayers, gameObject.layer) < 0)
			{
				gameObject.layer = layer;
			}

			foreach (Transform child in gameObject.transform)
			{
				child.gameObject.SetLayerRecursive(layer, ignoredLayers);
			}
		}

		public static void RemoveComponentRecursive<T>(this GameObject gameObject) where T : Component
		{
			foreach (T component in gameObject.GetComponentsInChildren<T>(true))
			{
				UnityEngine.Object.Destroy(component);
			}
		}

		/// <summary>
		/// Takes the object out of its parent; its world position stays.
		/// </summary>
		public static void Detach(this GameObject gameObject)
		{
			gameObject.transform.parent = null;
		}

		public static void ChangePhysicMaterialInAllCollidersOfObject(this GameObject gameObject, PhysicMaterial material)
		{
			foreach (Collider collider in gameObject.GetComponentsInChildren<Collider>(true))
			{
				collider.sharedMaterial = material;
			}
		}

		public static void DestroyChildrenImmediate(this Transform transform)
		{
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				UnityEngine.Object.DestroyImmediate(transform.GetChild(i).gameObject);
			}
		}

		public static void IsKinematicExtended(this Rigidbody rigidbody, bool isKinematic)
		{
			if (rigidbody.isKinematic == isKinematic)
			{
				return;
			}

			if (!isKinematic)
			{
				rigidbody.isKinematic = false;
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
			}
			else
			{
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
				rigidbody.isKinematic = true;
			}
		}

		public static void ReplaceMaterial(this IEnumerable<Renderer> renderers, Material from, Material to)
		{
			foreach (Renderer renderer in renderers)
			{
				if (renderer == null)
				{
					continue;
				}

				Material[] materials = renderer.sharedMaterials;
				bool changed = false;
				for (int i = 0; i < materials.Length; i++)
				{
					if (materials[i] == from)
					{
						materials[i] = to;
						changed = true;
					}
				}

				if (changed)
				{
					renderer.sharedMaterials = materials;
				}
			}
		}

		public static void EnableEmission(this ParticleSystem particleSystem, bool enable, bool recursive = false)
		{
			if (recursive)
			{
				foreach (ParticleSystem system in particleSystem.GetComponentsInChildren<ParticleSystem>(true))
				{
					var childEmission = system.emission;
					childEmission.enabled = enable;
				}

				return;
			}

			var emission = particleSystem.emission;
			emission.enabled = enable;
		}

		public static void EnableLights(this ParticleSystem particleSystem, bool enable)
		{
			var lights = particleSystem.lights;
			lights.enabled = enable;
		}

		public static Sprite ToSprite(this Texture2D texture)
		{
			return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}

		/// <summary>
		/// Links the selectables in their order with explicit navigation: left/right when horizontal,
		/// else up/down; with loop the last one leads back to the first. With autoSelectFirstElement
		/// the first one is selected.
		/// </summary>
		public static void SetAutoNavigation<T>(this IEnumerable<T> selectables, bool horizontal = false, bool loop = false, bool autoSelectFirstElement = false) where T : Selectable
		{
			var list = new List<T>();
			foreach (T selectable in selectables)
			{
				if (selectable != null)
				{
					list.Add(selectable);
				}
			}

			for (int i = 0; i < list.Count; i++)
			{
				Selectable previous = i > 0 ? list[i - 1] : (loop ? list[list.Count - 1] : null);
				Selectable next = i < list.Count - 1 ? list[i + 1] : (loop ? list[0] : null);
				if (list.Count == 1)
				{
					previous = null;
					next = null;
				}

				Navigation navigation = new Navigation();
				navigation.mode = Navigation.Mode.Explicit;
				if (horizontal)
				{
					navigation.selectOnLeft = previous;
					navigation.selectOnRight = next;
				}
				else
				{
					navigation.selectOnUp = previous;
					navigation.selectOnDown = next;
				}

				list[i].navigation = navigation;
			}

			if (autoSelectFirstElement && list.Count > 0 && UnityEngine.EventSystems.EventSystem.current != null)
			{
				UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(list[0].gameObject);
			}
		}

		public static void SetNoNavigation<T>(this IEnumerable<T> selectables) where T : Selectable
		{
			foreach (T selectable in selectables)
			{
				if (selectable == null)
				{
					continue;
				}

				Navigation navigation = new Navigation();
				navigation.mode = Navigation.Mode.None;
				selectable.navigation = navigation;
			}
		}

		public static Vector3 Add(this Vector3 vector, Vector3 other)
		{
			return vector + other;
		}

		public static Vector3 Add(this Vector2 vector, Vector3 other)
		{
			return new Vector3(vector.x + other.x, vector.y + other.y, other.z);
		}

		public static Vector3 Abs(this Vector3 vector)
		{
			return new Vector3(Mathf.Abs(vector.x), Mathf.Abs(vector.y), Mathf.Abs(vector.z));
		}

		/// <summary>
		/// Each component clamped between the same component of min and max.
		/// </summary>
		public static Vector3 Clamp(this Vector3 vector, Vector3 min, Vector3 max)
		{
			return new Vector3(Mathf.Clamp(vector.x, min.x, max.x), Mathf.Clamp(vector.y, min.y, max.y), Mathf.Clamp(vector.z, min.z, max.z));
		}

		/// <summary>
		/// Seen from above (the XZ plane), whether point lies to the right of the edge that runs from
		/// edgeStart to edgeEnd. A point on the edge counts when includeEdge is set.
		/// </summary>
		public static bool IsOnTheRightSideOfEdge(this Vector3 edgeStart, Vector3 edgeEnd, Vector3 point, bool includeEdge = true)
		{
			float cross = (edgeEnd.z - edgeStart.z) * (point.x - edgeStart.x) - (edgeEnd.x - edgeStart.x) * (point.z - edgeStart.z);
			return includeEdge ? cross >= 0f : cross > 0f;
		}

		/// <summary>
		/// True when the bounds touch none of the others.
		/// </summary>
		public static bool NotIntersectingWithAny(this Bounds bounds, IEnumerable<Bounds> others)
		{
			foreach (Bounds other in others)
			{
				if (bounds.Intersects(other))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// True when the transform lies below the other one along the up direction.
		/// </summary>
		public static bool IsBelow(this Transform transform, Transform other, Vector3 up)
		{
			return Vector3.Dot(transform.position - other.position, up) < 0f;
		}

		/// <summary>
		/// Parents the transform and puts it at the parent's origin with the parent's rotation.
		/// </summary>
		public static void SetParentResetLocal(this Transform transform, Transform parent)
		{
			transform.SetParent(parent, false);
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}

		public static bool HasComponent<T>(this Component component) where T : Component
		{
			return component.GetComponent<T>() != null;
		}

		public static void DestroyChildren(this GameObject gameObject)
		{
			for (int i = gameObject.transform.childCount - 1; i >= 0; i--)
			{
				UnityEngine.Object.Destroy(gameObject.transform.GetChild(i).gameObject);
			}
		}

		/// <summary>
		/// Copies the other component's settings (its writable properties and fields, from its own
		/// type down to Component) onto this one, and returns this one.
		/// </summary>
		public static T GetCopyOf<T>(this T component, T other) where T : Component
		{
			if (component == null || other == null)
			{
				return component;
			}

			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			for (Type type = typeof(T); type != null && type != typeof(Component) && type != typeof(UnityEngine.Object); type = type.BaseType)
			{
				foreach (PropertyInfo property in type.GetProperties(flags))
				{
					if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
						&& property.GetMethod.IsPublic && property.SetMethod.IsPublic
						&& property.GetCustomAttribute<ObsoleteAttribute>() == null)
					{
						property.SetValue(component, property.GetValue(other));
					}
				}

				foreach (FieldInfo field in type.GetFields(flags))
				{
					if (!field.IsInitOnly && !field.IsLiteral)
					{
						field.SetValue(component, field.GetValue(other));
					}
				}
			}

			return component;
		}

		public static string FormatUnderline(this string text)
		{
			return "<u>" + text + "</u>";
		}

		/// <summary>
		/// Moves index to the previous element, to the last before the first.
		/// </summary>
		public static void DecrementIndexLooped<T>(this IList<T> list, ref int index)
		{
			if (list.Count == 0)
			{
				index = 0;
				return;
			}

			index = ((index - 1) % list.Count + list.Count) % list.Count;
		}

		/// <summary>
		/// True when the collection has no element.
		/// </summary>
		public static bool None<T>(this IEnumerable<T> collection)
		{
			using (IEnumerator<T> enumerator = collection.GetEnumerator())
			{
				return !enumerator.MoveNext();
			}
		}

		/// <summary>
		/// True when no element matches.
		/// </summary>
		public static bool None<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
		{
			foreach (T item in collection)
			{
				if (predicate(item))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Adds the item unless it is null (a destroyed engine object counts as null).
		/// </summary>
		public static void AddIfNotNull<T>(this List<T> list, T item)
		{
			if (!item.IsNull())
			{
				list.Add(item);
			}
		}

		/// <summary>
		/// Of the values, the ones whose sum comes closest to the limit without going over it (in
		/// their order). Empty when no value fits.
		/// </summary>
		public static IEnumerable<int> SumClosestLowerThan(this IEnumerable<int> values, int limit)
		{
			var items = new List<int>(values);
			if (limit < 0)
			{
				return new List<int>();
			}

			// reachedBy[s] is the index of the value that first reached sum s, -1 if none did.
			var reachedBy = new int[limit + 1];
			var previousSum = new int[limit + 1];
			for (int s = 0; s <= limit; s++)
			{
				reachedBy[s] = -1;
			}

			var reached = new bool[limit + 1];
			reached[0] = true;
			for (int i = 0; i < items.Count; i++)
			{
				int value = items[i];
				if (value <= 0 || value > limit)
				{
					continue;
				}

				for (int s = limit; s >= value; s--)
				{
					if (!reached[s] && reached[s - value])
					{
						reached[s] = true;
						reachedBy[s] = i;
						previousSum[s] = s - value;
					}
				}
			}

			int best = limit;
			while (best > 0 && !reached[best])
			{
				best--;
			}

			var picked = new List<int>();
			for (int s = best; s > 0; s = previousSum[s])
			{
				picked.Add(reachedBy[s]);
			}

			picked.Sort();
			var result = new List<int>();
			foreach (int index in picked)
			{
				result.Add(items[index]);
			}

			return result;
		}

		/// <summary>
		/// Formats the text with the arguments; a text that does not fit them is returned unchanged.
		/// </summary>
		public static bool TryFormat(this string format, out string result, params object[] args)
		{
			if (format == null || args == null || args.Length == 0)
			{
				result = format;
				return true;
			}

			try
			{
				result = string.Format(format, args);
				return true;
			}
			catch (FormatException)
			{
				result = format;
				return false;
			}
		}

		/// <summary>
		/// Gives the object and each of its children a component of type T (an existing one is
		/// reused) and passes it to onComponent; condition, when given, picks the objects.
		/// </summary>
		public static void AddComponentRecursive<T>(this GameObject gameObject, Action<T> onComponent, Func<GameObject, bool> condition) where T : Component
		{
			if (condition == null || condition(gameObject))
			{
				T component = gameObject.GetComponent<T>();
				if (component == null)
				{
					component = gameObject.AddComponent<T>();
				}

				onComponent?.Invoke(component);
			}

			foreach (Transform child in gameObject.transform)
			{
				child.gameObject.AddComponentRecursive(onComponent, condition);
			}
		}

		/// <summary>
		/// Removes at once every component that is none of the kept types, from the object and,
		/// when recursive, from its children.
		/// </summary>
		public static void RemoveComponentsExcluding(this GameObject gameObject, Type[] keptTypes, bool recursive)
		{
			Component[] components = recursive ? gameObject.GetComponentsInChildren<Component>(true) : gameObject.GetComponents<Component>();
			foreach (Component component in components)
			{
				if (component == null)
				{
					continue;
				}

				bool kept = false;
				foreach (Type type in keptTypes)
				{
					if (type.IsInstanceOfType(component))
					{
						kept = true;
						break;
					}
				}

				if (!kept)
				{
					UnityEngine.Object.DestroyImmediate(component);
				}
			}
		}
	}
}
