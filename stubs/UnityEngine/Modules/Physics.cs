// Stand-in for the Unity engine: physics components keep their settings, queries (rays, sweeps, overlaps) are computed for real against the enabled colliders' shapes; nothing is simulated,
// but overlapping colliders get the trigger and collision messages each fixed step (PhysicsMessages.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum RigidbodyInterpolation
	{
		None,
		Interpolate,
		Extrapolate
	}

	public enum CollisionDetectionMode
	{
		Discrete,
		Continuous,
		ContinuousDynamic,
		ContinuousSpeculative
	}

	public enum PhysicMaterialCombine
	{
		Average = 0,
		Minimum = 2,
		Multiply = 1,
		Maximum = 3
	}

	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	public enum ConfigurableJointMotion
	{
		Locked,
		Limited,
		Free
	}

	public enum RotationDriveMode
	{
		XYAndZ,
		Slerp
	}

	public enum JointProjectionMode
	{
		None,
		PositionAndRotation,
		PositionOnly
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;
		public float staticFriction = 0.6f;
		public float bounciness;
		public PhysicMaterialCombine frictionCombine;
		public PhysicMaterialCombine bounceCombine;

		public PhysicMaterial()
		{
		}

		public PhysicMaterial(string name)
		{
			this.name = name;
		}
	}

	public struct RaycastHit
	{
		internal Collider hitCollider;
		internal Vector3 hitPoint;
		internal Vector3 hitNormal;
		internal float hitDistance;
		internal Vector3 hitBarycentric;
		internal int hitTriangle;
		internal Vector2 hitUV;
		internal Vector2 hitUV2;

		public Collider collider
		{
			get { return hitCollider; }
		}

		public Vector3 point
		{
			get { return hitPoint; }
			set { hitPoint = value; }
		}

		public Vector3 normal
		{
			get { return hitNormal; }
			set { hitNormal = value; }
		}

		public float distance
		{
			get { return hitDistance; }
			set { hitDistance = value; }
		}

		public Vector3 barycentricCoordinate
		{
			get { return hitBarycentric; }
			set { hitBarycentric = value; }
		}

		public int triangleIndex
		{
			get { return hitTriangle; }
		}

		public Vector2 textureCoord
		{
			get { return hitUV; }
		}

		public Vector2 textureCoord2
		{
			get { return hitUV2; }
		}

		public Vector2 lightmapCoord
		{
			get { return hitUV2; }
		}

		public Rigidbody rigidbody
		{
			get { return hitCollider != null ? hitCollider.attachedRigidbody : null; }
		}

		public Transform transform
		{
			get
			{
				if (hitCollider == null)
				{
					return null;
				}
				Rigidbody body = hitCollider.attachedRigidbody;
				return body != null ? body.transform : hitCollider.transform;
			}
		}
	}

	public struct ContactPoint
	{
		private Vector3 contactPoint;
		private Vector3 contactNormal;
		private Collider ownCollider;
		private Collider hitCollider;
		private float contactSeparation;

		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
		{
			contactPoint = point;
			contactNormal = normal;
			ownCollider = thisCollider;
			hitCollider = otherCollider;
			contactSeparation = separation;
		}

		public Vector3 point
		{
			get { return contactPoint; }
		}

		public Vector3 normal
		{
			get { return contactNormal; }
		}

		public Collider thisCollider
		{
			get { return ownCollider; }
		}

		public Collider otherCollider
		{
			get { return hitCollider; }
		}

		public float separation
		{
			get { return contactSeparation; }
		}
	}

	/// What OnCollisionEnter/Stay/Exit receive (PhysicsMessages): the other collider with its contacts.
	public class Collision
	{
		private readonly ContactPoint[] contactPoints;

		public Collision()
		{
			contactPoints = new ContactPoint[0];
		}

		public Collision(Collider collider, Vector3 relativeVelocity, Vector3 impulse, params ContactPoint[] contacts)
		{
			this.collider = collider;
			this.relativeVelocity = relativeVelocity;
			this.impulse = impulse;
			contactPoints = contacts ?? new ContactPoint[0];
		}

		public Collider collider { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
		public Vector3 impulse { get; private set; }

		public Rigidbody rigidbody
		{
			get { return collider != null ? collider.attachedRigidbody : null; }
		}

		public GameObject gameObject
		{
			get { return collider != null ? collider.gameObject : null; }
		}

		public Transform transform
		{
			get
			{
				Rigidbody body = rigidbody;
				if (body != null)
				{
					return body.transform;
				}
				return collider != null ? collider.transform : null;
			}
		}

		public ContactPoint[] contacts
		{
			get { return (ContactPoint[])contactPoints.Clone(); }
		}

		public int contactCount
		{
			get { return contactPoints.Length; }
		}

		public ContactPoint GetContact(int index)
		{
			return contactPoints[index];
		}

		public int GetContacts(ContactPoint[] contacts)
		{
			int count = Math.Min(contacts.Length, contactPoints.Length);
			Array.Copy(contactPoints, contacts, count);
			return count;
		}

		public int GetContacts(List<ContactPoint> contacts)
		{
			contacts.Clear();
			contacts.AddRange(contactPoints);
			return contactPoints.Length;
		}
	}

	/// An oriented box in world space: the shape every query works with.
	internal struct OrientedBox
	{
		public Vector3 center;
		public Vector3 half;
		public Quaternion rotation;

		public OrientedBox(Vector3 center, Vector3 half, Quaternion rotation)
		{
			this.center = center;
			this.half = half;
			this.rotation = rotation;
		}

		public Vector3 Axis(int i)
		{
			return rotation * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
		}

		public float Half(int i)
		{
			return i == 0 ? half.x : i == 1 ? half.y : half.z;
		}

		public Bounds ToBounds()
		{
			Vector3 ext = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				Vector3 a = Axis(i) * Half(i);
				ext.x += Math.Abs(a.x);
				ext.y += Math.Abs(a.y);
				ext.z += Math.Abs(a.z);
			}
			return new Bounds(center, ext * 2f);
		}

		public float ProjectedRadius(Vector3 axis)
		{
			float r = 0f;
			for (int i = 0; i < 3; i++)
			{
				r += Half(i) * Math.Abs(Vector3.Dot(Axis(i), axis));
			}
			return r;
		}

		public Vector3 ClosestPoint(Vector3 point)
		{
			Vector3 d = point - center;
			Vector3 result = center;
			for (int i = 0; i < 3; i++)
			{
				Vector3 axis = Axis(i);
				float h = Half(i);
				float t = Vector3.Dot(d, axis);
				if (t > h)
				{
					t = h;
				}
				else if (t < -h)
				{
					t = -h;
				}
				result += axis * t;
			}
			return result;
		}

		/// Slab test; returns false when the ray starts inside (like Unity) or misses.
		public bool Ray(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 d = origin - center;
			float tMin = float.NegativeInfinity;
			float tMax = float.PositiveInfinity;
			int enterAxis = -1;
			float enterSign = 0f;
			for (int i = 0; i < 3; i++)
			{
				Vector3 axis = Axis(i);
				float h = Half(i) + inflate;
				float o = Vector3.Dot(d, axis);
				float v = Vector3.Dot(dir, axis);
				if (Math.Abs(v) < 1e-9f)
				{
					if (o < -h || o > h)
					{
						return false;
					}
					continue;
				}
				float t1 = (-h - o) / v;
				float t2 = (h - o) / v;
				float sign = -1f;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					sign = 1f;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					enterAxis = i;
					enterSign = sign;
				}
				if (t2 < tMax)
				{
					tMax = t2;
				}
				if (tMin > tMax)
				{
					return false;
				}
			}
			if (enterAxis < 0 || tMin < 0f)
			{
				return false;
			}
			distance = tMin;
			normal = Axis(enterAxis) * enterSign;
			return true;
		}

		/// Separating axis test; on overlap gives the smallest push that moves this box out of the other.
		public bool Penetration(OrientedBox other, out Vector3 direction, out float depth)
		{
			direction = Vector3.zero;
			depth = float.PositiveInfinity;
			Vector3 between = center - other.center;
			List<Vector3> axes = new List<Vector3>(15);
			for (int i = 0; i < 3; i++)
			{
				axes.Add(Axis(i));
				axes.Add(other.Axis(i));
			}
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					Vector3 c = Vector3.Cross(Axis(i), other.Axis(j));
					if (c.sqrMagnitude > 1e-8f)
					{
						axes.Add(c.normalized);
					}
				}
			}
			foreach (Vector3 axis in axes)
			{
				float dist = Vector3.Dot(between, axis);
				float overlap = ProjectedRadius(axis) + other.ProjectedRadius(axis) - Math.Abs(dist);
				if (overlap <= 0f)
				{
					return false;
				}
				if (overlap < depth)
				{
					depth = overlap;
					direction = dist < 0f ? -axis : axis;
				}
			}
			return true;
		}
	}

	/// Where a collider stands: position, rotation and scale of its transform (or a pose given by the caller).
	internal struct ColliderPose
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;

		public ColliderPose(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			this.position = position;
			this.rotation = rotation;
			this.scale = scale;
		}

		public Vector3 Point(Vector3 local)
		{
			return position + rotation * Vector3.Scale(scale, local);
		}

		public static Vector3 Abs(Vector3 v)
		{
			return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
		}

		public static float MaxAbs(Vector3 v)
		{
			return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
		}
	}

	public class Collider : Component
	{
		private static readonly List<Collider> registry = new List<Collider>();
		private bool isEnabled = true;
		private PhysicMaterial ownMaterial;

		static Collider()
		{
			EngineLoop.OnFixedUpdate += PhysicsMessages.Step;
			EngineLoop.OnReset += PhysicsMessages.Clear;
		}

		public Collider()
		{
			lock (registry)
			{
				registry.Add(this);
			}
		}

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		public bool isTrigger { get; set; }
		public float contactOffset { get; set; } = 0.01f;
		public PhysicMaterial sharedMaterial { get; set; }

		public PhysicMaterial material
		{
			get
			{
				if (ownMaterial == null || ownMaterial != sharedMaterial)
				{
					ownMaterial = sharedMaterial != null ? Object.Instantiate(sharedMaterial) : new PhysicMaterial();
					ownMaterial.name = (sharedMaterial != null ? sharedMaterial.name : "Default") + " (Instance)";
					sharedMaterial = ownMaterial;
				}
				return ownMaterial;
			}
			set
			{
				sharedMaterial = value;
				ownMaterial = value;
			}
		}

		public Rigidbody attachedRigidbody
		{
			get { return this.gameObject != null ? GetComponentInParent<Rigidbody>() : null; }
		}

		public Bounds bounds
		{
			get { return WorldBounds(Pose()); }
		}

		public Vector3 ClosestPoint(Vector3 position)
		{
			return ClosestPointAt(position, Pose());
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			return bounds.ClosestPoint(position);
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			Vector3 dir = ray.direction.normalized;
			if (SweepAt(ray.origin, dir, 0f, Pose(), out hitInfo) && hitInfo.hitDistance <= maxDistance)
			{
				hitInfo.hitCollider = this;
				return true;
			}
			hitInfo = default(RaycastHit);
			return false;
		}

		/// Enabled, on an active object and not destroyed: the colliders that queries see.
		internal bool IsLive
		{
			get { return this != null && isEnabled && this.gameObject != null && !this.gameObject.isAsset && this.gameObject.activeInHierarchy; }
		}

		internal static List<Collider> Live()
		{
			List<Collider> result = new List<Collider>();
			lock (registry)
			{
				for (int i = registry.Count - 1; i >= 0; i--)
				{
					Collider c = registry[i];
					if (c == null)
					{
						registry.RemoveAt(i);
						continue;
					}
					if (c.IsLive)
					{
						result.Add(c);
					}
				}
			}
			result.Reverse();
			return result;
		}

		internal ColliderPose Pose()
		{
			Transform t = this.transform;
			return new ColliderPose(t.position, t.rotation, t.lossyScale);
		}

		/// The shape's box in local space (center, half size) before the transform is applied.
		internal virtual void LocalBox(out Vector3 center, out Vector3 half)
		{
			center = Vector3.zero;
			half = Vector3.zero;
		}

		/// Sizes a shape just added to an object with a mesh to the mesh's bounds, as Unity does.
		internal virtual void FitTo(Bounds mesh)
		{
		}

		internal OrientedBox BoxAt(ColliderPose pose)
		{
			Vector3 c;
			Vector3 h;
			LocalBox(out c, out h);
			return new OrientedBox(pose.Point(c), ColliderPose.Abs(Vector3.Scale(pose.scale, h)), pose.rotation);
		}

		internal virtual Bounds WorldBounds(ColliderPose pose)
		{
			return BoxAt(pose).ToBounds();
		}

		internal virtual Vector3 ClosestPointAt(Vector3 point, ColliderPose pose)
		{
			return BoxAt(pose).ClosestPoint(point);
		}

		/// A ray (inflate 0) or a swept sphere of radius inflate against this shape.
		internal virtual bool SweepAt(Vector3 origin, Vector3 dir, float inflate, ColliderPose pose, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			float distance;
			Vector3 normal;
			if (!BoxAt(pose).Ray(origin, dir, inflate, out distance, out normal))
			{
				return false;
			}
			hit.hitDistance = distance;
			hit.hitPoint = origin + dir * distance - normal * inflate;
			hit.hitNormal = normal;
			return true;
		}

		/// Overlap with an oriented box given in world space.
		internal virtual bool OverlapsBox(OrientedBox box, ColliderPose pose)
		{
			Vector3 direction;
			float depth;
			return BoxAt(pose).Penetration(box, out direction, out depth);
		}

		internal bool OverlapsSphere(Vector3 center, float radius, ColliderPose pose)
		{
			return (ClosestPointAt(center, pose) - center).sqrMagnitude <= radius * radius;
		}

		internal bool OverlapsCapsule(Vector3 a, Vector3 b, float radius, ColliderPose pose)
		{
			Vector3 s = PhysicsMath.ClosestOnSegment(a, b, WorldBounds(pose).center);
			Vector3 q = ClosestPointAt(s, pose);
			for (int i = 0; i < 8; i++)
			{
				s = PhysicsMath.ClosestOnSegment(a, b, q);
				q = ClosestPointAt(s, pose);
			}
			return (q - s).sqrMagnitude <= radius * radius;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override void LocalBox(out Vector3 c, out Vector3 half)
		{
			c = center;
			half = size * 0.5f;
		}

		internal override void FitTo(Bounds mesh)
		{
			center = mesh.center;
			size = mesh.size;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override void LocalBox(out Vector3 c, out Vector3 half)
		{
			c = center;
			half = Vector3.one * radius;
		}

		internal override void FitTo(Bounds mesh)
		{
			center = mesh.center;
			radius = Mathf.Max(mesh.extents.x, Mathf.Max(mesh.extents.y, mesh.extents.z));
		}

		internal void WorldSphere(ColliderPose pose, out Vector3 c, out float r)
		{
			c = pose.Point(center);
			r = radius * ColliderPose.MaxAbs(pose.scale);
		}

		internal override Bounds WorldBounds(ColliderPose pose)
		{
			Vector3 c;
			float r;
			WorldSphere(pose, out c, out r);
			return new Bounds(c, Vector3.one * (2f * r));
		}

		internal override Vector3 ClosestPointAt(Vector3 point, ColliderPose pose)
		{
			Vector3 c;
			float r;
			WorldSphere(pose, out c, out r);
			Vector3 d = point - c;
			if (d.magnitude <= r)
			{
				return point;
			}
			return c + d.normalized * r;
		}

		internal override bool SweepAt(Vector3 origin, Vector3 dir, float inflate, ColliderPose pose, out RaycastHit hit)
		{
			Vector3 c;
			float r;
			WorldSphere(pose, out c, out r);
			return PhysicsMath.RaySphere(origin, dir, c, r, inflate, out hit);
		}

		internal override bool OverlapsBox(OrientedBox box, ColliderPose pose)
		{
			Vector3 c;
			float r;
			WorldSphere(pose, out c, out r);
			return (box.ClosestPoint(c) - c).sqrMagnitude <= r * r;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		/// 0 = X, 1 = Y, 2 = Z.
		public int direction { get; set; } = 1;

		internal override void LocalBox(out Vector3 c, out Vector3 half)
		{
			c = center;
			float h = Math.Max(height * 0.5f, radius);
			half = new Vector3(direction == 0 ? h : radius, direction == 1 ? h : radius, direction == 2 ? h : radius);
		}

		internal void WorldSegment(ColliderPose pose, out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = ColliderPose.Abs(pose.scale);
			float axisScale = direction == 0 ? s.x : direction == 1 ? s.y : s.z;
			float otherScale = direction == 0 ? Math.Max(s.y, s.z) : direction == 1 ? Math.Max(s.x, s.z) : Math.Max(s.x, s.y);
			r = radius * otherScale;
			float halfLine = Math.Max(0f, height * axisScale * 0.5f - r);
			Vector3 axis = pose.rotation * (direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward);
			Vector3 c = pose.Point(center);
			a = c - axis * halfLine;
			b = c + axis * halfLine;
		}

		internal override Bounds WorldBounds(ColliderPose pose)
		{
			Vector3 a;
			Vector3 b;
			float r;
			WorldSegment(pose, out a, out b, out r);
			Bounds result = new Bounds(a, Vector3.one * (2f * r));
			result.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
			return result;
		}

		internal override Vector3 ClosestPointAt(Vector3 point, ColliderPose pose)
		{
			Vector3 a;
			Vector3 b;
			float r;
			WorldSegment(pose, out a, out b, out r);
			Vector3 s = PhysicsMath.ClosestOnSegment(a, b, point);
			Vector3 d = point - s;
			if (d.magnitude <= r)
			{
				return point;
			}
			return s + d.normalized * r;
		}

		internal override bool SweepAt(Vector3 origin, Vector3 dir, float inflate, ColliderPose pose, out RaycastHit hit)
		{
			Vector3 a;
			Vector3 b;
			float r;
			WorldSegment(pose, out a, out b, out r);
			return PhysicsMath.RayCapsule(origin, dir, a, b, r, inflate, out hit);
		}

		internal override bool OverlapsBox(OrientedBox box, ColliderPose pose)
		{
			Vector3 a;
			Vector3 b;
			float r;
			WorldSegment(pose, out a, out b, out r);
			Vector3 s = PhysicsMath.ClosestOnSegment(a, b, box.center);
			Vector3 q = box.ClosestPoint(s);
			for (int i = 0; i < 8; i++)
			{
				s = PhysicsMath.ClosestOnSegment(a, b, q);
				q = box.ClosestPoint(s);
			}
			return (q - s).sqrMagnitude <= r * r;
		}
	}

	public enum MeshColliderCookingOptions
	{
		None = 0,
		CookForFasterSimulation = 2,
		EnableMeshCleaning = 4,
		WeldColocatedVertices = 8,
		UseFastMidphase = 16
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
		public MeshColliderCookingOptions cookingOptions { get; set; }

		/// <summary>
		/// This mesh-bounds box serves overlaps, closest points, sphere sweeps and the rays of a
		/// convex mesh. Unity tests those against the mesh itself or its convex hull.
		/// </summary>
		internal override void LocalBox(out Vector3 c, out Vector3 half)
		{
			if (sharedMesh == null)
			{
				c = Vector3.zero;
				half = Vector3.zero;
				return;
			}
			Bounds b = sharedMesh.bounds;
			c = b.center;
			half = b.extents;
		}

		internal override bool SweepAt(Vector3 origin, Vector3 dir, float inflate, ColliderPose pose, out RaycastHit hit)
		{
			if (inflate > 0f || convex || sharedMesh == null || sharedMesh.triangles.Length < 3)
			{
				return base.SweepAt(origin, dir, inflate, pose, out hit);
			}
			hit = default(RaycastHit);
			Vector3[] vertices = sharedMesh.vertices;
			int[] triangles = sharedMesh.triangles;
			Vector3[] world = new Vector3[vertices.Length];
			for (int i = 0; i < vertices.Length; i++)
			{
				world[i] = pose.Point(vertices[i]);
			}
			bool found = false;
			float best = float.PositiveInfinity;
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 p0 = world[triangles[i]];
				Vector3 p1 = world[triangles[i + 1]];
				Vector3 p2 = world[triangles[i + 2]];
				Vector3 e1 = p1 - p0;
				Vector3 e2 = p2 - p0;
				Vector3 n = Vector3.Cross(e1, e2);
				if (!Physics.queriesHitBackfaces && Vector3.Dot(n, dir) >= 0f)
				{
					continue;
				}
				Vector3 p = Vector3.Cross(dir, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1e-12f)
				{
					continue;
				}
				float inv = 1f / det;
				Vector3 s = origin - p0;
				float u = Vector3.Dot(s, p) * inv;
				if (u < 0f || u > 1f)
				{
					continue;
				}
				Vector3 q = Vector3.Cross(s, e1);
				float v = Vector3.Dot(dir, q) * inv;
				if (v < 0f || u + v > 1f)
				{
					continue;
				}
				float t = Vector3.Dot(e2, q) * inv;
				if (t < 0f || t >= best)
				{
					continue;
				}
				best = t;
				found = true;
				hit.hitDistance = t;
				hit.hitPoint = origin + dir * t;
				hit.hitNormal = n.normalized;
				hit.hitBarycentric = new Vector3(1f - u - v, u, v);
				hit.hitTriangle = i / 3;
				hit.hitUV = Interpolate(sharedMesh.uv, triangles, i, u, v);
				hit.hitUV2 = Interpolate(sharedMesh.uv2, triangles, i, u, v);
			}
			return found;
		}

		private static Vector2 Interpolate(Vector2[] uv, int[] triangles, int i, float u, float v)
		{
			if (uv == null || uv.Length == 0)
			{
				return Vector2.zero;
			}
			return uv[triangles[i]] * (1f - u - v) + uv[triangles[i + 1]] * u + uv[triangles[i + 2]] * v;
		}
	}

	/// What OnControllerColliderHit receives (nothing sends it: Move does not collide here).
	public class ControllerColliderHit
	{
		public CharacterController controller { get; internal set; }
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Vector3 moveDirection { get; internal set; }
		public float moveLength { get; internal set; }

		public Rigidbody rigidbody
		{
			get { return collider != null ? collider.attachedRigidbody : null; }
		}

		public GameObject gameObject
		{
			get { return collider != null ? collider.gameObject : null; }
		}

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}

	/// Moves by Move/SimpleMove straight to where it is asked (nothing blocks it).
	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float slopeLimit { get; set; } = 45f;
		public float stepOffset { get; set; } = 0.3f;
		public float skinWidth { get; set; } = 0.08f;
		public float minMoveDistance { get; set; } = 0.001f;
		public bool detectCollisions { get; set; } = true;
		public bool enableOverlapRecovery { get; set; } = true;
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }

		/// <summary>
		/// Queries here see the controller as this box, while Unity treats a CharacterController as
		/// a capsule.
		/// </summary>
		internal override void LocalBox(out Vector3 c, out Vector3 half)
		{
			c = center;
			half = new Vector3(radius, Math.Max(height * 0.5f, radius), radius);
		}

		/// <summary>
		/// The move is never blocked, and grounding comes only from a downward raycast from the
		/// centre after the move. The flags can only be Below or None. Unity's controller sets
		/// isGrounded and the Sides, Above and Below flags from the collisions it meets while
		/// moving.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			if (motion.magnitude >= minMoveDistance)
			{
				this.transform.position += motion;
			}
			float dt = Time.deltaTime;
			velocity = dt > 0f ? motion / dt : Vector3.zero;
			isGrounded = motion.y <= 0f && Physics.Raycast(this.transform.position + center, Vector3.down, height * 0.5f + skinWidth + 0.01f);
			collisionFlags = isGrounded ? CollisionFlags.Below : CollisionFlags.None;
			return collisionFlags;
		}

		public bool SimpleMove(Vector3 speed)
		{
			// The vertical part of speed is dropped and no gravity is added here, whereas Unity's
			// SimpleMove applies gravity on its own.
			Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
			return isGrounded;
		}
	}

	/// Keeps what callers set; force calls change the velocity at once, nothing moves by itself.
	public class Rigidbody : Component
	{
		private Vector3 linearVelocity;
		private Vector3 spin;
		private bool sleeping;
		private Vector3? customCenterOfMass;

		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public bool detectCollisions { get; set; } = true;
		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
		}
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public int solverIterations { get; set; } = Physics.defaultSolverIterations;
		public int solverVelocityIterations { get; set; } = Physics.defaultSolverVelocityIterations;
		public float maxAngularVelocity { get; set; } = 7f;
		public float maxDepenetrationVelocity { get; set; } = 1e32f;
		public float sleepThreshold { get; set; } = 0.005f;
		/// <summary>
		/// The tensor stays at one unless a caller sets it, and ResetInertiaTensor returns it to
		/// one. Unity computes it from the attached colliders and the mass.
		/// </summary>
		public Vector3 inertiaTensor { get; set; } = Vector3.one;
		public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;

		public Vector3 velocity
		{
			get { return linearVelocity; }
			set
			{
				linearVelocity = value;
				sleeping = false;
			}
		}

		public Vector3 angularVelocity
		{
			get { return spin; }
			set
			{
				spin = value;
				sleeping = false;
			}
		}

		public Vector3 centerOfMass
		{
			get
			{
				if (customCenterOfMass.HasValue)
				{
					return customCenterOfMass.Value;
				}
				// Without a set value this is the centre of the combined world bounds of the child
				// colliders, expressed in local space. Unity derives the centre of mass from the
				// collider shapes, so the two can differ for uneven or overlapping shapes.
				Collider[] colliders = GetComponentsInChildren<Collider>();
				if (colliders.Length == 0)
				{
					return Vector3.zero;
				}
				Bounds b = colliders[0].bounds;
				for (int i = 1; i < colliders.Length; i++)
				{
					b.Encapsulate(colliders[i].bounds);
				}
				return this.transform.InverseTransformPoint(b.center);
			}
			set { customCenterOfMass = value; }
		}

		public Vector3 worldCenterOfMass
		{
			get { return this.transform.TransformPoint(centerOfMass); }
		}

		public Vector3 position
		{
			get { return this.transform.position; }
			set { this.transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return this.transform.rotation; }
			set { this.transform.rotation = value; }
		}

		public void MovePosition(Vector3 position)
		{
			this.transform.position = position;
		}

		public void MoveRotation(Quaternion rotation)
		{
			this.transform.rotation = rotation;
		}

		public void ResetCenterOfMass()
		{
			customCenterOfMass = null;
		}

		public void ResetInertiaTensor()
		{
			inertiaTensor = Vector3.one;
			inertiaTensorRotation = Quaternion.identity;
		}

		public void Sleep()
		{
			sleeping = true;
			linearVelocity = Vector3.zero;
			spin = Vector3.zero;
		}

		public void WakeUp()
		{
			sleeping = false;
		}

		/// <summary>
		/// This is true only after Sleep, until velocity, angular velocity or WakeUp clears it.
		/// Bodies never fall asleep on their own here, as Unity's do below the sleep threshold.
		/// </summary>
		public bool IsSleeping()
		{
			return sleeping;
		}

		private Vector3 VelocityChange(Vector3 force, ForceMode mode)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Impulse:
					return force / m;
				case ForceMode.VelocityChange:
					return force;
				case ForceMode.Acceleration:
					return force * Time.fixedDeltaTime;
				default:
					return force * (Time.fixedDeltaTime / m);
			}
		}

		private Vector3 Freeze(Vector3 v, bool rotation)
		{
			int shift = rotation ? 4 : 1;
			if (((int)constraints & (2 << (shift - 1))) != 0)
			{
				v.x = 0f;
			}
			if (((int)constraints & (4 << (shift - 1))) != 0)
			{
				v.y = 0f;
			}
			if (((int)constraints & (8 << (shift - 1))) != 0)
			{
				v.z = 0f;
			}
			return v;
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
			{
				return;
			}
			velocity = linearVelocity + Freeze(VelocityChange(force, mode), false);
		}

		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddForce(new Vector3(x, y, z), mode);
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			AddForce(this.transform.TransformDirection(force), mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
			{
				return;
			}
			angularVelocity = spin + Freeze(VelocityChange(torque, mode), true);
		}

		public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddTorque(new Vector3(x, y, z), mode);
		}

		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			AddTorque(this.transform.TransformDirection(torque), mode);
		}

		public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddRelativeTorque(new Vector3(x, y, z), mode);
		}

		public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddRelativeForce(new Vector3(x, y, z), mode);
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 center = worldCenterOfMass;
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 d = center - from;
			float distance = d.magnitude;
			if (explosionRadius > 0f && distance > explosionRadius)
			{
				return;
			}
			float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 dir = distance > 1e-6f ? d / distance : Vector3.up;
			AddForce(dir * (explosionForce * scale), mode);
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return linearVelocity + Vector3.Cross(spin, worldPoint - worldCenterOfMass);
		}

		public Vector3 GetRelativePointVelocity(Vector3 relativePoint)
		{
			return GetPointVelocity(this.transform.TransformPoint(relativePoint));
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Collider[] colliders = GetComponentsInChildren<Collider>();
			if (colliders.Length == 0)
			{
				return this.transform.position;
			}
			Bounds b = colliders[0].bounds;
			for (int i = 1; i < colliders.Length; i++)
			{
				b.Encapsulate(colliders[i].bounds);
			}
			return b.ClosestPoint(position);
		}

		public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit[] hits = SweepTestAll(direction, maxDistance, queryTriggerInteraction);
			hitInfo = default(RaycastHit);
			if (hits.Length == 0)
			{
				return false;
			}
			hitInfo = hits[0];
			return true;
		}

		public RaycastHit[] SweepTestAll(Vector3 direction, float maxDistance = float.PositiveInfinity, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<RaycastHit> result = new List<RaycastHit>();
			Collider[] own = GetComponentsInChildren<Collider>();
			foreach (Collider c in own)
			{
				Bounds b = c.bounds;
				// Each own collider is swept as the bounding sphere of its axis-aligned bounds,
				// through BoxCastAll. Hits can therefore come earlier than in Unity, which sweeps
				// the colliders' real shapes.
				foreach (RaycastHit hit in Physics.BoxCastAll(b.center, b.extents, direction, Quaternion.identity, maxDistance, Physics.AllLayers, queryTriggerInteraction))
				{
					if (Array.IndexOf(own, hit.collider) < 0)
					{
						result.Add(hit);
					}
				}
			}
			result.Sort((a, b) => a.distance.CompareTo(b.distance));
			return result.ToArray();
		}
	}

	[Serializable]
	public struct JointSpring
	{
		public float spring;
		public float damper;
		public float targetPosition;
	}

	[Serializable]
	public struct JointMotor
	{
		public float targetVelocity;
		public float force;
		public bool freeSpin;
	}

	[Serializable]
	public struct JointLimits
	{
		public float min;
		public float max;
		public float bounciness;
		public float bounceMinVelocity;
		public float contactDistance;
	}

	[Serializable]
	public struct SoftJointLimit
	{
		public float limit;
		public float bounciness;
		public float contactDistance;
	}

	[Serializable]
	public struct SoftJointLimitSpring
	{
		public float spring;
		public float damper;
	}

	[Serializable]
	public struct JointDrive
	{
		public float positionSpring;
		public float positionDamper;
		public float maximumForce;
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 anchor { get; set; }
		public Vector3 connectedAnchor { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
		public bool autoConfigureConnectedAnchor { get; set; } = true;
		public float breakForce { get; set; } = float.PositiveInfinity;
		public float breakTorque { get; set; } = float.PositiveInfinity;
		public bool enableCollision { get; set; }
		public bool enablePreprocessing { get; set; } = true;
		public float massScale { get; set; } = 1f;
		public float connectedMassScale { get; set; } = 1f;
		/// <summary>
		/// These two stay zero here, since nothing is solved. Unity fills them from the solver each
		/// step.
		/// </summary>
		public Vector3 currentForce { get; private set; }
		public Vector3 currentTorque { get; private set; }
	}

	public class FixedJoint : Joint
	{
	}

	public class HingeJoint : Joint
	{
		public bool useSpring { get; set; }
		public JointSpring spring { get; set; }
		public bool useMotor { get; set; }
		public JointMotor motor { get; set; }
		public bool useLimits { get; set; }
		public JointLimits limits { get; set; }

		public float angle
		{
			get
			{
				// The angle is measured from the identity local rotation, and connectedBody is not
				// considered. Unity measures it from the rest pose the joint started in.
				Quaternion relative = this.transform.localRotation;
				Vector3 a;
				float degrees;
				relative.ToAngleAxis(out degrees, out a);
				if (degrees > 180f)
				{
					degrees -= 360f;
				}
				return Vector3.Dot(a, axis.normalized) < 0f ? -degrees : degrees;
			}
		}

		public float velocity
		{
			get
			{
				Rigidbody body = GetComponent<Rigidbody>();
				return body != null ? Vector3.Dot(body.angularVelocity, this.transform.TransformDirection(axis).normalized) * Mathf.Rad2Deg : 0f;
			}
		}
	}

	public class ConfigurableJoint : Joint
	{
		public Vector3 secondaryAxis { get; set; } = Vector3.up;
		public ConfigurableJointMotion xMotion { get; set; } = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion yMotion { get; set; } = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion zMotion { get; set; } = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion angularXMotion { get; set; } = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion angularYMotion { get; set; } = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion angularZMotion { get; set; } = ConfigurableJointMotion.Free;
		public SoftJointLimit linearLimit { get; set; }
		public SoftJointLimitSpring linearLimitSpring { get; set; }
		public SoftJointLimit lowAngularXLimit { get; set; }
		public SoftJointLimit highAngularXLimit { get; set; }
		public SoftJointLimit angularYLimit { get; set; }
		public SoftJointLimit angularZLimit { get; set; }
		public SoftJointLimitSpring angularXLimitSpring { get; set; }
		public SoftJointLimitSpring angularYZLimitSpring { get; set; }
		public JointDrive xDrive { get; set; }
		public JointDrive yDrive { get; set; }
		public JointDrive zDrive { get; set; }
		public JointDrive angularXDrive { get; set; }
		public JointDrive angularYZDrive { get; set; }
		public JointDrive slerpDrive { get; set; }
		public RotationDriveMode rotationDriveMode { get; set; }
		public Vector3 targetPosition { get; set; }
		public Vector3 targetVelocity { get; set; }
		public Quaternion targetRotation { get; set; } = Quaternion.identity;
		public Vector3 targetAngularVelocity { get; set; }
		public JointProjectionMode projectionMode { get; set; }
		public float projectionDistance { get; set; } = 0.1f;
		public float projectionAngle { get; set; } = 180f;
		public bool configuredInWorldSpace { get; set; }
		public bool swapBodies { get; set; }
	}

	internal static class PhysicsMath
	{
		public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len = Vector3.Dot(ab, ab);
			if (len < 1e-12f)
			{
				return a;
			}
			float t = Vector3.Dot(p - a, ab) / len;
			if (t < 0f)
			{
				t = 0f;
			}
			else if (t > 1f)
			{
				t = 1f;
			}
			return a + ab * t;
		}

		public static bool RaySphere(Vector3 origin, Vector3 dir, Vector3 center, float radius, float inflate, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			float r = radius + inflate;
			Vector3 m = origin - center;
			float b = Vector3.Dot(m, dir);
			float c = Vector3.Dot(m, m) - r * r;
			if (c <= 0f)
			{
				return false;
			}
			if (b > 0f)
			{
				return false;
			}
			float disc = b * b - c;
			if (disc < 0f)
			{
				return false;
			}
			float t = -b - (float)Math.Sqrt(disc);
			Vector3 at = origin + dir * t;
			Vector3 n = (at - center).normalized;
			hit.hitDistance = t;
			hit.hitNormal = n;
			hit.hitPoint = at - n * inflate;
			return true;
		}

		public static bool RayCapsule(Vector3 origin, Vector3 dir, Vector3 a, Vector3 b, float radius, float inflate, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			float r = radius + inflate;
			if ((ClosestOnSegment(a, b, origin) - origin).sqrMagnitude <= r * r)
			{
				return false;
			}
			bool found = false;
			float best = float.PositiveInfinity;
			Vector3 bestNormal = Vector3.zero;
			RaycastHit capHit;
			if (RaySphere(origin, dir, a, radius, inflate, out capHit))
			{
				found = true;
				best = capHit.hitDistance;
				bestNormal = capHit.hitNormal;
			}
			if (RaySphere(origin, dir, b, radius, inflate, out capHit) && capHit.hitDistance < best)
			{
				found = true;
				best = capHit.hitDistance;
				bestNormal = capHit.hitNormal;
			}
			Vector3 axis = b - a;
			float len = axis.magnitude;
			if (len > 1e-6f)
			{
				axis /= len;
				Vector3 m = origin - a;
				Vector3 dPerp = dir - axis * Vector3.Dot(dir, axis);
				Vector3 mPerp = m - axis * Vector3.Dot(m, axis);
				float qa = Vector3.Dot(dPerp, dPerp);
				float qb = 2f * Vector3.Dot(dPerp, mPerp);
				float qc = Vector3.Dot(mPerp, mPerp) - r * r;
				float disc = qb * qb - 4f * qa * qc;
				if (qa > 1e-12f && disc >= 0f)
				{
					float t = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
					if (t >= 0f && t < best)
					{
						Vector3 at = origin + dir * t;
						float along = Vector3.Dot(at - a, axis);
						if (along >= 0f && along <= len)
						{
							found = true;
							best = t;
							bestNormal = (at - (a + axis * along)).normalized;
						}
					}
				}
			}
			if (!found)
			{
				return false;
			}
			hit.hitDistance = best;
			hit.hitNormal = bestNormal;
			hit.hitPoint = origin + dir * best - bestNormal * inflate;
			return true;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		private static readonly HashSet<long> ignoredPairs = new HashSet<long>();
		private static readonly bool[,] ignoredLayers = new bool[32, 32];

		static Physics()
		{
			EngineLoop.OnReset += () =>
			{
				ignoredPairs.Clear();
				Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
				gravity = new Vector3(0f, -9.81f, 0f);
				queriesHitTriggers = true;
				queriesHitBackfaces = false;
			};
		}

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static int defaultSolverIterations { get; set; } = 6;
		public static int defaultSolverVelocityIterations { get; set; } = 1;
		public static bool queriesHitTriggers { get; set; } = true;
		public static bool queriesHitBackfaces { get; set; }
		public static bool autoSimulation { get; set; } = true;
		public static bool autoSyncTransforms { get; set; }
		public static float bounceThreshold { get; set; } = 2f;
		public static float sleepThreshold { get; set; } = 0.005f;
		public static float defaultContactOffset { get; set; } = 0.01f;
		public static float defaultMaxDepenetrationVelocity { get; set; } = 10f;
		public static float defaultMaxAngularSpeed { get; set; } = 7f;

		/// <summary>
		/// The body is empty, so calling it moves nothing, unlike Unity, where it advances the
		/// simulation by step.
		/// </summary>
		public static void Simulate(float step)
		{
		}

		/// <summary>
		/// The body is empty. Queries here read each transform when they run, through Pose, so
		/// there is nothing to push.
		/// </summary>
		public static void SyncTransforms()
		{
		}

		internal static long PairKey(Collider a, Collider b)
		{
			long x = a.GetInstanceID();
			long y = b.GetInstanceID();
			if (x > y)
			{
				long t = x;
				x = y;
				y = t;
			}
			return (x << 32) ^ (y & 0xffffffffL);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (collider1 == null || collider2 == null)
			{
				return;
			}
			if (ignore)
			{
				ignoredPairs.Add(PairKey(collider1, collider2));
			}
			else
			{
				ignoredPairs.Remove(PairKey(collider1, collider2));
			}
		}

		public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
		{
			return collider1 != null && collider2 != null && ignoredPairs.Contains(PairKey(collider1, collider2));
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignoredLayers[layer1, layer2] = ignore;
			ignoredLayers[layer2, layer1] = ignore;
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return ignoredLayers[layer1, layer2];
		}

		private static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction query)
		{
			int layer = c.gameObject.layer;
			if ((layerMask & (1 << layer)) == 0)
			{
				return false;
			}
			if (c.isTrigger)
			{
				return query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			}
			return true;
		}

		private static List<RaycastHit> Sweep(Vector3 origin, Vector3 direction, float inflate, float maxDistance, int layerMask, QueryTriggerInteraction query)
		{
			List<RaycastHit> result = new List<RaycastHit>();
			if (direction.sqrMagnitude < 1e-12f)
			{
				return result;
			}
			Vector3 dir = direction.normalized;
			foreach (Collider c in Collider.Live())
			{
				if (!Accepts(c, layerMask, query))
				{
					continue;
				}
				RaycastHit hit;
				if (c.SweepAt(origin, dir, inflate, c.Pose(), out hit) && hit.hitDistance <= maxDistance)
				{
					hit.hitCollider = c;
					result.Add(hit);
				}
			}
			result.Sort((a, b) => a.hitDistance.CompareTo(b.hitDistance));
			return result;
		}

		private static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}

		private static int Fill(List<RaycastHit> hits, RaycastHit[] results)
		{
			int count = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++)
			{
				results[i] = hits[i];
			}
			return count;
		}

		private static int Fill(List<Collider> hits, Collider[] results)
		{
			int count = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++)
			{
				results[i] = hits[i];
			}
			return count;
		}

		// Raycast

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Sweep(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return First(Sweep(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}

		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Sweep(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(Sweep(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), results);
		}

		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return RaycastNonAlloc(ray.origin, ray.direction, results, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(start, end - start, (end - start).magnitude, layerMask, queryTriggerInteraction);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);
		}

		// Sphere casts: the sphere sweeps along the ray; the hit point is where it touches the collider.

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return First(Sweep(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Sweep(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return First(Sweep(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Sweep(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction).ToArray();
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(Sweep(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction), results);
		}

		public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return SphereCastNonAlloc(ray.origin, radius, ray.direction, results, maxDistance, layerMask, queryTriggerInteraction);
		}

		// Box casts: the box is swept as its bounding sphere.

		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			// orientation is never read. The sphere of radius halfExtents.magnitude reaches past
			// the box faces, so hits come at or before the point where Unity's box sweep would
			// report them.
			return First(Sweep(center, direction, halfExtents.magnitude, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}

		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo)
		{
			return BoxCast(center, halfExtents, direction, out hitInfo, Quaternion.identity);
		}

		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Sweep(center, direction, halfExtents.magnitude, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
		}

		public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Sweep(center, direction, halfExtents.magnitude, maxDistance, layerMask, queryTriggerInteraction).ToArray();
		}

		public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction)
		{
			return BoxCastAll(center, halfExtents, direction, Quaternion.identity);
		}

		public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(Sweep(center, direction, halfExtents.magnitude, maxDistance, layerMask, queryTriggerInteraction), results);
		}

		public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results)
		{
			return BoxCastNonAlloc(center, halfExtents, direction, results, Quaternion.identity);
		}

		// Overlaps

		private static List<Collider> Overlap(Func<Collider, ColliderPose, bool> test, int layerMask, QueryTriggerInteraction query)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Collider.Live())
			{
				if (Accepts(c, layerMask, query) && test(c, c.Pose()))
				{
					result.Add(c);
				}
			}
			return result;
		}

		private static List<Collider> SphereOverlap(Vector3 position, float radius, int layerMask, QueryTriggerInteraction query)
		{
			return Overlap((c, pose) => c.OverlapsSphere(position, radius, pose), layerMask, query);
		}

		private static List<Collider> BoxOverlap(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction query)
		{
			OrientedBox box = new OrientedBox(center, ColliderPose.Abs(halfExtents), orientation);
			return Overlap((c, pose) => c.OverlapsBox(box, pose), layerMask, query);
		}

		private static List<Collider> CapsuleOverlap(Vector3 point0, Vector3 point1, float radius, int layerMask, QueryTriggerInteraction query)
		{
			return Overlap((c, pose) => c.OverlapsCapsule(point0, point1, radius, pose), layerMask, query);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return SphereOverlap(position, radius, layerMask, queryTriggerInteraction).ToArray();
		}

		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(SphereOverlap(position, radius, layerMask, queryTriggerInteraction), results);
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return SphereOverlap(position, radius, layerMask, queryTriggerInteraction).Count > 0;
		}

		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
		{
			return OverlapBox(center, halfExtents, Quaternion.identity);
		}

		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return BoxOverlap(center, halfExtents, orientation, layerMask, queryTriggerInteraction).ToArray();
		}

		public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results)
		{
			return OverlapBoxNonAlloc(center, halfExtents, results, Quaternion.identity);
		}

		public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(BoxOverlap(center, halfExtents, orientation, mask, queryTriggerInteraction), results);
		}

		public static bool CheckBox(Vector3 center, Vector3 halfExtents)
		{
			return CheckBox(center, halfExtents, Quaternion.identity);
		}

		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layermask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return BoxOverlap(center, halfExtents, orientation, layermask, queryTriggerInteraction).Count > 0;
		}

		public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CapsuleOverlap(point0, point1, radius, layerMask, queryTriggerInteraction).ToArray();
		}

		public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(CapsuleOverlap(point0, point1, radius, layerMask, queryTriggerInteraction), results);
		}

		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CapsuleOverlap(start, end, radius, layerMask, queryTriggerInteraction).Count > 0;
		}

		// Shape tests at a pose given by the caller

		private static ColliderPose PoseAt(Collider collider, Vector3 position, Quaternion rotation)
		{
			return new ColliderPose(position, rotation, collider.transform.lossyScale);
		}

		public static Vector3 ClosestPoint(Vector3 point, Collider collider, Vector3 position, Quaternion rotation)
		{
			return collider.ClosestPointAt(point, PoseAt(collider, position, rotation));
		}

		/// The smallest move of colliderA (direction times distance) that separates it from colliderB.
		public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
		{
			direction = Vector3.zero;
			distance = 0f;
			ColliderPose poseA = PoseAt(colliderA, positionA, rotationA);
			ColliderPose poseB = PoseAt(colliderB, positionB, rotationB);
			Vector3 centerA;
			float radiusA;
			if (RoundCore(colliderA, colliderB, poseA, poseB, out centerA, out radiusA))
			{
				return RoundPenetration(centerA, radiusA, colliderB, poseB, colliderA.BoxAt(poseA), out direction, out distance);
			}
			Vector3 centerB;
			float radiusB;
			if (RoundCore(colliderB, colliderA, poseB, poseA, out centerB, out radiusB))
			{
				bool result = RoundPenetration(centerB, radiusB, colliderA, poseA, colliderB.BoxAt(poseB), out direction, out distance);
				direction = -direction;
				return result;
			}
			return colliderA.BoxAt(poseA).Penetration(colliderB.BoxAt(poseB), out direction, out distance);
		}

		/// For a sphere or capsule: the centre point nearest the other shape and the radius around it.
		private static bool RoundCore(Collider round, Collider other, ColliderPose pose, ColliderPose otherPose, out Vector3 center, out float radius)
		{
			center = Vector3.zero;
			radius = 0f;
			SphereCollider sphere = round as SphereCollider;
			if (sphere != null)
			{
				sphere.WorldSphere(pose, out center, out radius);
				return true;
			}
			CapsuleCollider capsule = round as CapsuleCollider;
			if (capsule != null)
			{
				Vector3 a;
				Vector3 b;
				capsule.WorldSegment(pose, out a, out b, out radius);
				Vector3 s = PhysicsMath.ClosestOnSegment(a, b, other.WorldBounds(otherPose).center);
				for (int i = 0; i < 8; i++)
				{
					s = PhysicsMath.ClosestOnSegment(a, b, other.ClosestPointAt(s, otherPose));
				}
				center = s;
				return true;
			}
			return false;
		}

		private static bool RoundPenetration(Vector3 center, float radius, Collider other, ColliderPose otherPose, OrientedBox roundBox, out Vector3 direction, out float distance)
		{
			direction = Vector3.zero;
			distance = 0f;
			Vector3 p = other.ClosestPointAt(center, otherPose);
			Vector3 d = center - p;
			float length = d.magnitude;
			if (length > 1e-6f)
			{
				if (length >= radius)
				{
					return false;
				}
				direction = d / length;
				distance = radius - length;
				return true;
			}
			return roundBox.Penetration(other.BoxAt(otherPose), out direction, out distance);
		}
	}
}
