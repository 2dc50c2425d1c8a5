using UnityEngine;

namespace DranoRia.MuffinSlicer
{
	/// <summary>
	/// Plane helpers shared by the slicer. A plane is a Vector4 (normal.x, normal.y, normal.z, d) with
	/// dot(normal, p) + d == 0 for every point p on it.
	/// </summary>
	public static class MuffinSliceCommon
	{
		public static Vector4 planeFromPointAndNormal(Vector3 point, Vector3 normal)
		{
			Vector3 n = normal.normalized;
			return new Vector4(n.x, n.y, n.z, -Vector3.Dot(n, point));
		}

		public static float distanceToPlane(Vector4 plane, Vector3 point)
		{
			return plane.x * point.x + plane.y * point.y + plane.z * point.z + plane.w;
		}
	}
}
