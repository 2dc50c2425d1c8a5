using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LanleTix
{
	/// <summary>
	/// Helpers for bounds, bit masks, angles, binary saves and moving transforms.
	/// </summary>
	public static class Utils
	{
		public const int UNASIGNED = -1;

		/// <summary>
		/// Cached "0".."999" so animation names are built without new strings each frame.
		/// </summary>
		public static readonly string[] IntStrings = CreateIntStrings(1000);

		private static string[] CreateIntStrings(int count)
		{
			var result = new string[count];
			for (int i = 0; i < count; i++)
			{
				result[i] = i.ToString();
			}

			return result;
		}

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				throw new AssertionFailedException("Assertion failed.");
			}
		}

		/// <summary>
		/// True when parent is an ancestor of transform; with includeSelf, also when they are the
		/// same.
		/// </summary>
		public static bool HasParent(this Transform transform, Transform parent, bool includeSelf = true)
		{
			if (transform == null || parent == null)
			{
				return false;
			}

			Transform current = includeSelf ? transform : transform.parent;
			while (current != null)
			{
				if (current == parent)
				{
					return true;
				}

				current = current.parent;
			}

			return false;
		}

		public static int Mod(int value, int modulus)
		{
			int result = value % modulus;
			return result < 0 ? result + modulus : result;
		}

		public static int NumberOfSetBits(int value)
		{
			uint bits = (uint)value;
			int count = 0;
			while (bits != 0)
			{
				count += (int)(bits & 1u);
				bits >>= 1;
			}

			return count;
		}

		public static int SetBitToInt(int value, int bit, bool set)
		{
			return set ? value | (1 << bit) : value & ~(1 << bit);
		}

		/// <summary>
		/// One int per 32 ids: bit (id % 32) of element (id / 32) is set for every id.
		/// </summary>
		public static int[] GetBitMask(IEnumerable<int> ids)
		{
			var mask = new List<int>();
			foreach (int id in ids)
			{
				if (id < 0)
				{
					continue;
				}

				int index = id / 32;
				while (mask.Count <= index)
				{
					mask.Add(0);
				}

				mask[index] = SetBitToInt(mask[index], id % 32, true);
			}

			return mask.ToArray();
		}

		/// <summary>
		/// Clamps an angle in degrees to [min, max], treating angles above 180 as negative.
		/// </summary>
		public static float ClampAngle(float angle, float min, float max)
		{
			angle = Mathf.Repeat(angle + 180f, 360f) - 180f;
			return Mathf.Clamp(angle, min, max);
		}

		public static float AngleBetweenVectorsSigned(Vector3 from, Vector3 to)
		{
			return Vector3.SignedAngle(from, to, Vector3.up);
		}

		public static Vector3 GetShortestAxis(Vector3 size)
		{
			if (size.x <= size.y && size.x <= size.z)
			{
				return Vector3.right;
			}

			return size.y <= size.z ? Vector3.up : Vector3.forward;
		}

		public static Vector3 GetLongestAxis(Vector3 size)
		{
			if (size.x >= size.y && size.x >= size.z)
			{
				return Vector3.right;
			}

			return size.y >= size.z ? Vector3.up : Vector3.forward;
		}

		public static bool IsInside(Vector3 point, BoxCollider box)
		{
			Vector3 local = box.transform.InverseTransformPoint(point) - box.center;
			Vector3 half = box.size * 0.5f;
			return Mathf.Abs(local.x) <= half.x && Mathf.Abs(local.y) <= half.y && Mathf.Abs(local.z) <= half.z;
		}

		/// <summary>
		/// The axis-aligned bounds that hold the given bounds after the matrix is applied to them.
		/// </summary>
		public static Bounds GetTransformedBounds(this Bounds bounds, Matrix4x4 matrix)
		{
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			var result = new Bounds(matrix.MultiplyPoint3x4(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				var corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
				result.Encapsulate(matrix.MultiplyPoint3x4(corner));
			}

			return result;
		}

		public static Bounds GetRotatedBounds(this Bounds bounds, Quaternion rotation)
		{
			return bounds.GetTransformedBounds(Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one));
		}

		public static Bounds GetExactWorldSpaceBounds(this Transform transform, Mesh mesh)
		{
			Vector3[] vertices = mesh != null ? mesh.vertices : null;
			if (vertices == null || vertices.Length == 0)
			{
				Bounds local = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
				return local.GetTransformedBounds(transform.localToWorldMatrix);
			}

			var result = new Bounds(transform.TransformPoint(vertices[0]), Vector3.zero);
			for (int i = 1; i < vertices.Length; i++)
			{
				result.Encapsulate(transform.TransformPoint(vertices[i]));
			}

			return result;
		}

		/// <summary>
		/// Finds a game object by name or path among every loaded scene, inactive ones included.
		/// </summary>
		public static GameObject FindInactive(string nameOrPath)
		{
			foreach (GameObject gameObject in Resources.FindObjectsOfTypeAll<GameObject>())
			{
				if (gameObject.name == nameOrPath || GetPath(gameObject.transform) == nameOrPath)
				{
					return gameObject;
				}
			}

			return null;
		}

		private static string GetPath(Transform transform)
		{
			string path = transform.name;
			while (transform.parent != null)
			{
				transform = transform.parent;
				path = transform.name + "/" + path;
			}

			return path;
		}

		/// <summary>
		/// Moves and turns the transform at the given speeds (units and degrees per second) until it
		/// reaches the target.
		/// </summary>
		public static IEnumerator MoveTransform(Transform transform, Vector3 position, Quaternion rotation, float moveSpeed, float rotateSpeed)
		{
			while (transform != null && (transform.position != position || Quaternion.Angle(transform.rotation, rotation) > 0.01f))
			{
				transform.position = Vector3.MoveTowards(transform.position, position, moveSpeed * Time.deltaTime);
				transform.rotation = Quaternion.RotateTowards(transform.rotation, rotation, rotateSpeed * Time.deltaTime);
				yield return null;
			}
		}

		/// <summary>
		/// Moves and turns the transform to the target over the given time in seconds.
		/// </summary>
		public static IEnumerator MoveTransform(Transform transform, Vector3 position, Quaternion rotation, float time)
		{
			Vector3 startPosition = transform.position;
			Quaternion startRotation = transform.rotation;
			float elapsed = 0f;
			while (elapsed < time)
			{
				elapsed += Time.deltaTime;
				float t = Mathf.Clamp01(elapsed / time);
				transform.position = Vector3.Lerp(startPosition, position, t);
				transform.rotation = Quaternion.Slerp(startRotation, rotation, t);
				yield return null;
			}

			transform.position = position;
			transform.rotation = rotation;
		}

		private static readonly JsonSerializerSettings binarySettings = new JsonSerializerSettings
		{
			ContractResolver = new FieldsContractResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			TypeNameHandling = TypeNameHandling.Auto,
			SerializationBinder = new SaveSerializationBinder()
		};

		/// <summary>
		/// Serializes every field of the object, public or not, and its type, as a binary formatter does.
		/// </summary>
		public static byte[] ObjectToByteArray(this object obj)
		{
			if (obj == null)
			{
				return null;
			}

			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj, typeof(object), binarySettings));
		}

		public static T ByteArrayToObject<T>(this byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0)
			{
				return default(T);
			}

			return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes), binarySettings);
		}

		private class FieldsContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!field.IsNotSerialized)
						{
							members.Add(field);
						}
					}
				}

				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}
		}
	}
}
