// Stand-in for Dreamteck Splines: a SplineComputer keeps its points and evaluates a Catmull-Rom curve through them; meshes are not built.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
	public struct SplinePoint
	{
		public Vector3 position;
		public Vector3 tangent;
		public Vector3 tangent2;
		public Vector3 normal;
		public float size;
		public Color color;

		public SplinePoint(Vector3 position)
		{
			this.position = position;
			tangent = position;
			tangent2 = position;
			normal = Vector3.up;
			size = 1f;
			color = Color.white;
		}
	}

	public struct SplineSample
	{
		public Vector3 position;
		public Vector3 forward;
		public Vector3 up;
		public float size;
		public double percent;
	}

	public class SplineComputer : MonoBehaviour
	{
		public enum Space
		{
			World,
			Local
		}

		[SerializeField] private SplinePoint[] points = new SplinePoint[0];

		/// <summary>Points are kept in the computer's local space.</summary>
		public void SetPoints(SplinePoint[] newPoints, Space space = Space.World)
		{
			points = new SplinePoint[newPoints.Length];
			for (var i = 0; i < newPoints.Length; i++)
			{
				var p = newPoints[i];
				if (space == Space.World)
				{
					p.position = transform.InverseTransformPoint(p.position);
					p.tangent = transform.InverseTransformPoint(p.tangent);
					p.tangent2 = transform.InverseTransformPoint(p.tangent2);
				}
				points[i] = p;
			}
		}

		public SplinePoint[] GetPoints(Space space = Space.World)
		{
			var result = new SplinePoint[points.Length];
			for (var i = 0; i < points.Length; i++)
			{
				var p = points[i];
				if (space == Space.World)
				{
					p.position = transform.TransformPoint(p.position);
					p.tangent = transform.TransformPoint(p.tangent);
					p.tangent2 = transform.TransformPoint(p.tangent2);
				}
				result[i] = p;
			}
			return result;
		}

		/// <summary>Nothing is cached, so a rebuild has nothing to do.</summary>
		public void RebuildImmediate(bool calculateSamples = true, bool forceUpdateAll = false)
		{
		}

		/// <summary>World-space sample at percent (0..1) of a Catmull-Rom curve through the points.</summary>
		public SplineSample Evaluate(double percent)
		{
			// Here up is always Vector3.up and the point normals are never read, unlike Dreamteck,
			// which interpolates the sample's up from the point normals.
			var sample = new SplineSample { percent = percent, up = Vector3.up, size = 1f };
			if (points.Length == 0)
			{
				sample.position = transform.position;
				sample.forward = transform.forward;
				return sample;
			}
			if (points.Length == 1)
			{
				sample.position = transform.TransformPoint(points[0].position);
				sample.forward = transform.forward;
				return sample;
			}
			var t = Math.Max(0.0, Math.Min(1.0, percent)) * (points.Length - 1);
			var segment = Math.Min((int)t, points.Length - 2);
			var local = (float)(t - segment);
			var p0 = points[Math.Max(segment - 1, 0)].position;
			var p1 = points[segment].position;
			var p2 = points[segment + 1].position;
			var p3 = points[Math.Min(segment + 2, points.Length - 1)].position;
			var position = CatmullRom(p0, p1, p2, p3, local);
			var ahead = CatmullRom(p0, p1, p2, p3, Math.Min(local + 0.01f, 1f));
			var behind = CatmullRom(p0, p1, p2, p3, Math.Max(local - 0.01f, 0f));
			sample.position = transform.TransformPoint(position);
			var direction = transform.TransformDirection(ahead - behind);
			sample.forward = direction.sqrMagnitude > 0f ? direction.normalized : transform.forward;
			sample.size = Mathf.Lerp(points[segment].size, points[segment + 1].size, local);
			return sample;
		}

		private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			var t2 = t * t;
			var t3 = t2 * t;
			return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
		}
	}

	/// <summary>Would extrude a mesh along the spline; here it only counts rebuilds.</summary>
	public class SplineMesh : MonoBehaviour
	{
		public SplineComputer spline;

		public int RebuildCount { get; private set; }

		public void RebuildImmediate()
		{
			RebuildCount++;
		}
	}
}
