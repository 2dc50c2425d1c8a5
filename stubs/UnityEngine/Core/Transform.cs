// Stand-in for the Unity engine: Transform keeps a real hierarchy, renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized]
		internal Transform parentRef;
		[NonSerialized]
		internal readonly List<Transform> children = new List<Transform>();

		internal Vector3 localPositionValue = new Vector3(0f, 0f, 0f);
		internal Quaternion localRotationValue = new Quaternion(0f, 0f, 0f, 1f);
		internal Vector3 localScaleValue = new Vector3(1f, 1f, 1f);
		private bool changed = true;

		internal Transform()
		{
		}

		internal void TakeOverFrom(Transform old)
		{
			parentRef = old.parentRef;
			if (parentRef != null)
			{
				int index = parentRef.children.IndexOf(old);
				parentRef.children[index] = this;
			}
			children.AddRange(old.children);
			foreach (Transform c in children)
			{
				c.parentRef = this;
			}
			old.children.Clear();
			LocalPositionInternal = old.localPositionValue;
			localRotationValue = old.localRotationValue;
			localScaleValue = old.localScaleValue;
			changed = true;
		}

		internal void MarkChanged()
		{
			changed = true;
			foreach (Transform c in children)
			{
				c.MarkChanged();
			}
		}

		// ---- local values ----

		internal virtual Vector3 LocalPositionInternal
		{
			get
			{
				return localPositionValue;
			}
			set
			{
				localPositionValue = value;
			}
		}

		public Vector3 localPosition
		{
			get
			{
				return LocalPositionInternal;
			}
			set
			{
				LocalPositionInternal = value;
				MarkChanged();
			}
		}

		public Quaternion localRotation
		{
			get
			{
				return localRotationValue;
			}
			set
			{
				localRotationValue = Normalized(value);
				MarkChanged();
			}
		}

		public Vector3 localScale
		{
			get
			{
				return localScaleValue;
			}
			set
			{
				localScaleValue = value;
				MarkChanged();
			}
		}

		public Vector3 localEulerAngles
		{
			get
			{
				return localRotationValue.eulerAngles;
			}
			set
			{
				localRotation = Quaternion.Euler(value);
			}
		}

		private static Quaternion Normalized(Quaternion q)
		{
			float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (m < 1e-6f)
			{
				return new Quaternion(0f, 0f, 0f, 1f);
			}
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		// ---- world values ----

		public Vector3 position
		{
			get
			{
				return parentRef == null ? LocalPositionInternal : parentRef.TransformPoint(LocalPositionInternal);
			}
			set
			{
				localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value);
			}
		}

		public Quaternion rotation
		{
			get
			{
				return parentRef == null ? localRotationValue : parentRef.rotation * localRotationValue;
			}
			set
			{
				localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value;
			}
		}

		public Vector3 eulerAngles
		{
			get
			{
				return rotation.eulerAngles;
			}
			set
			{
				rotation = Quaternion.Euler(value);
			}
		}

		public Vector3 lossyScale
		{
			get
			{
				// This is a plain component-wise product of the scales and ignores rotation. With
				// a rotated, non-uniformly scaled parent, Unity's lossyScale gives a different
				// value.
				return parentRef == null ? localScaleValue : Vector3.Scale(parentRef.lossyScale, localScaleValue);
			}
		}

		public Vector3 forward
		{
			get
			{
				return rotation * Vector3.forward;
			}
			set
			{
				rotation = Quaternion.LookRotation(value);
			}
		}

		public Vector3 right
		{
			get
			{
				return rotation * Vector3.right;
			}
			set
			{
				rotation = Quaternion.FromToRotation(Vector3.right, value);
			}
		}

		public Vector3 up
		{
			get
			{
				return rotation * Vector3.up;
			}
			set
			{
				rotation = Quaternion.FromToRotation(Vector3.up, value);
			}
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(LocalPositionInternal, localRotationValue, localScaleValue);
				return parentRef == null ? local : parentRef.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				return localToWorldMatrix.inverse;
			}
		}

		public bool hasChanged
		{
			get
			{
				return changed;
			}
			set
			{
				changed = value;
			}
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;
		}

		public void SetLocalPositionAndRotation(Vector3 localPosition, Quaternion localRotation)
		{
			this.localPosition = localPosition;
			this.localRotation = localRotation;
		}

		public void GetPositionAndRotation(out Vector3 position, out Quaternion rotation)
		{
			position = this.position;
			rotation = this.rotation;
		}

		// ---- conversions ----

		private static Vector3 DivideSafe(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = LocalPositionInternal + localRotationValue * Vector3.Scale(localScaleValue, position);
			return parentRef == null ? p : parentRef.TransformPoint(p);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = parentRef == null ? position : parentRef.InverseTransformPoint(position);
			return DivideSafe(Quaternion.Inverse(localRotationValue) * (p - LocalPositionInternal), localScaleValue);
		}

		public Vector3 InverseTransformPoint(float x, float y, float z)
		{
			return InverseTransformPoint(new Vector3(x, y, z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 TransformDirection(float x, float y, float z)
		{
			return TransformDirection(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		public Vector3 InverseTransformDirection(float x, float y, float z)
		{
			return InverseTransformDirection(new Vector3(x, y, z));
		}

		public Vector3 TransformVector(Vector3 vector)
		{
			Vector3 v = localRotationValue * Vector3.Scale(localScaleValue, vector);
			return parentRef == null ? v : parentRef.TransformVector(v);
		}

		public Vector3 TransformVector(float x, float y, float z)
		{
			return TransformVector(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			Vector3 v = parentRef == null ? vector : parentRef.InverseTransformVector(vector);
			return DivideSafe(Quaternion.Inverse(localRotationValue) * v, localScaleValue);
		}

		public Vector3 InverseTransformVector(float x, float y, float z)
		{
			return InverseTransformVector(new Vector3(x, y, z));
		}

		// ---- motion ----

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World)
			{
				position = position + translation;
			}
			else
			{
				position = position + TransformDirection(translation);
			}
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			if (relativeTo != null)
			{
				position = position + relativeTo.TransformDirection(translation);
			}
			else
			{
				position = position + translation;
			}
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
			if (relativeTo == Space.Self)
			{
				localRotation = localRotationValue * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				rotation = rotation * Quaternion.AngleAxis(angle, axis);
			}
			else
			{
				rotation = Quaternion.AngleAxis(angle, axis) * rotation;
			}
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-12f)
			{
				rotation = Quaternion.LookRotation(dir, worldUp);
			}
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get
			{
				return parentRef;
			}
			set
			{
				SetParent(value, true);
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentRef != null)
				{
					t = t.parentRef;
				}
				return t;
			}
		}

		public int childCount
		{
			get
			{
				return children.Count;
			}
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentRef)
			{
				return;
			}
			if (p != null && p.IsChildOf(this))
			{
				Debug.LogError("Cannot set the parent of '" + name + "' to one of its own children.");
				return;
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			GameObject go = gameObject;
			bool wasActive = go.activeInHierarchy;
			if (parentRef != null)
			{
				parentRef.children.Remove(this);
			}
			else
			{
				go.sceneData?.roots.Remove(go);
			}
			parentRef = p;
			if (p != null)
			{
				p.children.Add(this);
				go.isAsset = p.gameObject.isAsset;
			}
			else if (go.sceneData != null)
			{
				go.sceneData.roots.Add(go);
			}
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				Vector3 parentScale = p == null ? Vector3.one : p.lossyScale;
				// The scale is restored by dividing component-wise, which ignores any parent
				// rotation. Unity's result can differ from this when parents are rotated and
				// non-uniformly scaled.
				localScale = DivideSafe(worldScale, parentScale);
			}
			OnParentChanged();
			MarkChanged();
			if (p != null)
			{
				SceneManagement.SceneData scene = p.root.gameObject.sceneData;
				foreach (GameObject g in go.SelfAndDescendants(true))
				{
					g.sceneData = scene;
				}
			}
			bool nowActive = go.activeInHierarchy;
			if (wasActive != nowActive)
			{
				EngineLoop.OnHierarchyActiveChanged(go, nowActive);
			}
		}

		internal virtual void OnParentChanged()
		{
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return children[index];
		}

		public Transform Find(string n)
		{
			if (n == null)
			{
				return null;
			}
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform found = null;
				if (part == "..")
				{
					found = current.parentRef;
				}
				else
				{
					foreach (Transform c in current.children)
					{
						if (c.name == part)
						{
							found = c;
							break;
						}
					}
				}
				if (found == null)
				{
					return null;
				}
				current = found;
			}
			return current;
		}

		[Obsolete("use Find")]
		public Transform FindChild(string n)
		{
			return Find(n);
		}

		public bool IsChildOf(Transform parent)
		{
			Transform t = this;
			while (t != null)
			{
				if (t == parent)
				{
					return true;
				}
				t = t.parentRef;
			}
			return false;
		}

		public int GetSiblingIndex()
		{
			if (parentRef != null)
			{
				return parentRef.children.IndexOf(this);
			}
			GameObject go = gameObject;
			return go.sceneData == null ? 0 : go.sceneData.roots.IndexOf(go);
		}

		public void SetSiblingIndex(int index)
		{
			if (parentRef != null)
			{
				List<Transform> list = parentRef.children;
				list.Remove(this);
				list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
				OnSiblingOrderChanged();
				return;
			}
			GameObject go = gameObject;
			if (go.sceneData != null)
			{
				List<GameObject> roots = go.sceneData.roots;
				roots.Remove(go);
				roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), go);
			}
		}

		internal virtual void OnSiblingOrderChanged()
		{
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public void DetachChildren()
		{
			foreach (Transform c in children.ToArray())
			{
				c.SetParent(null, true);
			}
		}

		public IEnumerator GetEnumerator()
		{
			// This walks a snapshot of the children. Adding or removing children during the loop
			// therefore does not change which ones are visited, unlike Unity, whose enumerator
			// reads the live child list by index.
			return children.ToArray().GetEnumerator();
		}
	}
}
