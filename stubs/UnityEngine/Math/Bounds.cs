// Stand-in for the Unity engine: Bounds, Ray, Ray2D and Plane compute for real.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds : IEquatable<Bounds>
	{
		private Vector3 centerValue;
		private Vector3 extentsValue;

		public Bounds(Vector3 center, Vector3 size)
		{
			centerValue = center;
			extentsValue = size * 0.5f;
		}

		public Vector3 center { get { return centerValue; } set { centerValue = value; } }
		public Vector3 size { get { return extentsValue * 2f; } set { extentsValue = value * 0.5f; } }
		public Vector3 extents { get { return extentsValue; } set { extentsValue = value; } }
		public Vector3 min { get { return centerValue - extentsValue; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return centerValue + extentsValue; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			extentsValue = (max - min) * 0.5f;
			centerValue = min + extentsValue;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.center - bounds.extents);
			Encapsulate(bounds.center + bounds.extents);
		}

		public void Expand(float amount)
		{
			amount *= 0.5f;
			extentsValue += new Vector3(amount, amount, amount);
		}

		public void Expand(Vector3 amount)
		{
			extentsValue += amount * 0.5f;
		}

		public bool Intersects(Bounds bounds)
		{
			Vector3 aMin = min;
			Vector3 aMax = max;
			Vector3 bMin = bounds.min;
			Vector3 bMax = bounds.max;
			return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z;
		}

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		public Vector3 ClosestPoint(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
		}

		public float SqrDistance(Vector3 point)
		{
			return (ClosestPoint(point) - point).sqrMagnitude;
		}

		public bool IntersectRay(Ray ray)
		{
			float distance;
			return IntersectRay(ray, out distance);
		}

		// Slab test; distance is where the ray enters the box (0 when it starts inside).
		public bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			float tMin = float.NegativeInfinity;
			float tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i];
				float d = ray.direction[i];
				if (Math.Abs(d) < 1E-8f)
				{
					if (o < lo[i] || o > hi[i])
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				float t1 = (lo[i] - o) / d;
				float t2 = (hi[i] - o) / d;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				tMin = Math.Max(tMin, t1);
				tMax = Math.Min(tMax, t2);
			}
			if (tMax < 0f || tMin > tMax)
			{
				distance = 0f;
				return false;
			}
			distance = Math.Max(0f, tMin);
			return true;
		}

		public static bool operator ==(Bounds lhs, Bounds rhs)
		{
			return lhs.center == rhs.center && lhs.extents == rhs.extents;
		}

		public static bool operator !=(Bounds lhs, Bounds rhs)
		{
			return !(lhs == rhs);
		}

		public bool Equals(Bounds other)
		{
			return centerValue.Equals(other.centerValue) && extentsValue.Equals(other.extentsValue);
		}

		public override bool Equals(object other)
		{
			return other is Bounds b && Equals(b);
		}

		public override int GetHashCode()
		{
			return centerValue.GetHashCode() ^ (extentsValue.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return "Center: " + centerValue + ", Extents: " + extentsValue;
		}
	}

	[Serializable]
	public struct BoundsInt
	{
		public Vector3Int position;
		public Vector3Int size;

		public BoundsInt(Vector3Int position, Vector3Int size)
		{
			this.position = position;
			this.size = size;
		}

		/// <summary>
		/// In this stub min is always position and max is always position + size, even when size is
		/// negative. Unity takes the smaller and larger of the two on each axis, so min never
		/// exceeds max there.
		/// </summary>
		public Vector3Int min { get { return position; } }
		public Vector3Int max { get { return position + size; } }
		public Vector3 center { get { return new Vector3(position.x + size.x / 2f, position.y + size.y / 2f, position.z + size.z / 2f); } }

		public bool Contains(Vector3Int p)
		{
			return p.x >= min.x && p.y >= min.y && p.z >= min.z && p.x < max.x && p.y < max.y && p.z < max.z;
		}
	}

	[Serializable]
	public struct Ray
	{
		private Vector3 originValue;
		private Vector3 directionValue;

		public Ray(Vector3 origin, Vector3 direction)
		{
			originValue = origin;
			directionValue = direction.normalized;
		}

		public Vector3 origin { get { return originValue; } set { originValue = value; } }
		public Vector3 direction { get { return directionValue; } set { directionValue = value.normalized; } }

		public Vector3 GetPoint(float distance)
		{
			return originValue + directionValue * distance;
		}

		public override string ToString()
		{
			return "Origin: " + originValue + ", Dir: " + directionValue;
		}
	}

	[Serializable]
	public struct Ray2D
	{
		private Vector2 originValue;
		private Vector2 directionValue;

		public Ray2D(Vector2 origin, Vector2 direction)
		{
			originValue = origin;
			directionValue = direction.normalized;
		}

		public Vector2 origin { get { return originValue; } set { originValue = value; } }
		public Vector2 direction { get { return directionValue; } set { directionValue = value.normalized; } }

		public Vector2 GetPoint(float distance)
		{
			return originValue + directionValue * distance;
		}
	}

	[Serializable]
	public struct Plane
	{
		private Vector3 normalValue;
		private float distanceValue;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normalValue = inNormal.normalized;
			distanceValue = -Vector3.Dot(normalValue, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			normalValue = inNormal.normalized;
			distanceValue = d;
		}

		public Plane(Vector3 a, Vector3 b, Vector3 c)
		{
			normalValue = Vector3.Normalize(Vector3.Cross(b - a, c - a));
			distanceValue = -Vector3.Dot(normalValue, a);
		}

		public Vector3 normal { get { return normalValue; } set { normalValue = value; } }
		public float distance { get { return distanceValue; } set { distanceValue = value; } }

		public Plane flipped { get { return new Plane(-normalValue, -distanceValue); } }

		public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
		{
			normalValue = inNormal.normalized;
			distanceValue = -Vector3.Dot(normalValue, inPoint);
		}

		public void Set3Points(Vector3 a, Vector3 b, Vector3 c)
		{
			this = new Plane(a, b, c);
		}

		public void Flip()
		{
			normalValue = -normalValue;
			distanceValue = -distanceValue;
		}

		public float GetDistanceToPoint(Vector3 point)
		{
			return Vector3.Dot(normalValue, point) + distanceValue;
		}

		public bool GetSide(Vector3 point)
		{
			return GetDistanceToPoint(point) > 0f;
		}

		public bool SameSide(Vector3 inPt0, Vector3 inPt1)
		{
			float d0 = GetDistanceToPoint(inPt0);
			float d1 = GetDistanceToPoint(inPt1);
			return (d0 > 0f && d1 > 0f) || (d0 <= 0f && d1 <= 0f);
		}

		public Vector3 ClosestPointOnPlane(Vector3 point)
		{
			return point - normalValue * GetDistanceToPoint(point);
		}

		// Enter is the distance along the ray; false (with enter as a negative distance) when it hits behind the origin.
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, normalValue);
			float ndot = -Vector3.Dot(ray.origin, normalValue) - distanceValue;
			if (Math.Abs(vdot) < 1E-6f)
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}

		public override string ToString()
		{
			return "(normal:" + normalValue + ", distance:" + distanceValue + ")";
		}
	}
}
