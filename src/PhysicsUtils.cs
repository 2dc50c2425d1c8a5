// Static class for physics and collision related functions

using System.Collections.Generic;

using UnityEngine;

using LanleTix;

/// <summary>
/// Shape-specific overlap and bounds helpers for Unity colliders.
/// </summary>
public static class PhysicsUtils
{
	/// <summary>
	/// These match CapsuleCollider.direction, where 0, 1 and 2 select the local X, Y and Z axis.
	/// </summary>
	public const int CAPSULE_DIRECTION_X = 0;
	public const int CAPSULE_DIRECTION_Y = 1;
	public const int CAPSULE_DIRECTION_Z = 2;

	/// <summary>
	/// Overlaps the collider.
	/// </summary>
	/// <returns>The amount of colliders hit.</returns>
	/// <param name="c">Collider to check overlap for.</param>
	/// <param name="results">The colliders hit will get put into this array.</param>
	/// <param name="layerMask">The layers to check against.</param>
	/// <param name="triggerInteraction">Should triggers be hit.</param>
    public static int OverlapCollider(Collider c, Collider[] results, LayerMask layerMask, QueryTriggerInteraction triggerInteraction)
    {
		// Each supported shape is rebuilt as a world-space query from the collider's own transform
		// and type.
		Transform transform = c.transform;
		SphereCollider sphere;
		BoxCollider box;
		CapsuleCollider capsule;
		MeshCollider mesh;
		if ((sphere = c as SphereCollider) != null)
		{
			// The radius takes one scale factor from lossyScale because the query sphere cannot be
			// stretched per axis.
			float multplier = c.transform.lossyScale.MaxComponent();
			return Physics.OverlapSphereNonAlloc(transform.TransformPoint(sphere.center), multplier * sphere.radius, results, layerMask, triggerInteraction);
		} else if ((box = c as BoxCollider) != null){
			Vector3 size = box.size;
			// The half-extents are in world units: size (1, 2, 1) at lossyScale (2, 1, 1) becomes
			// (2, 2, 1), so the half-extents are (1, 1, 0.5).
			size.Scale(transform.lossyScale);
			return Physics.OverlapBoxNonAlloc(transform.TransformPoint(box.center), size / 2, results, c.transform.rotation, layerMask, triggerInteraction);
		}
		else if ((capsule = c as CapsuleCollider) != null)
		{
			Vector3 point1, point2;
			// The capsule endpoints are built in world space from lossyScale: the radius takes the
			// larger scale across the axis and the height the scale along it.
			Vector3 scale = transform.lossyScale;
			scale = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
			Vector3 axis;
			float axisScale, radiusScale;
			if (capsule.direction == CAPSULE_DIRECTION_X)
			{
				axis = Vector3.right;
				axisScale = scale.x;
				radiusScale = Mathf.Max(scale.y, scale.z);
			}
			else if (capsule.direction == CAPSULE_DIRECTION_Y)
			{
				axis = Vector3.up;
				axisScale = scale.y;
				radiusScale = Mathf.Max(scale.x, scale.z);
			}
			else
			{
				axis = Vector3.forward;
				axisScale = scale.z;
				radiusScale = Mathf.Max(scale.x, scale.y);
			}
			float radius = capsule.radius * radiusScale;
			float offset = Mathf.Max(capsule.height * axisScale / 2f - radius, 0f);
			Vector3 worldCenter = transform.TransformPoint(capsule.center);
			axis = transform.rotation * axis;
			point1 = worldCenter + axis * offset;
			point2 = worldCenter - axis * offset;
			return Physics.OverlapCapsuleNonAlloc(point1, point2, radius, results, layerMask, triggerInteraction);
		}
		else if ((mesh = c as MeshCollider) != null)
		{
			// The mesh is approximated by the box around sharedMesh, so hits inside that box but
			// off the mesh still count. sharedMesh must be assigned.
			Bounds bounds = mesh.sharedMesh.bounds;
			Vector3 size = bounds.size;
			size.Scale(transform.lossyScale);
			return Physics.OverlapBoxNonAlloc(transform.TransformPoint(bounds.center), size / 2, results, c.transform.rotation, layerMask, triggerInteraction);
		}
		// Any other collider type reports no hits.
		return 0;
    }

	/// <summary>
	/// From a given Collider, this function figures out what (if
	/// any) type it is, then finds the size and center of that collider
	/// and returns a bounds that approximates it.
	/// 
	/// Unknown colliders cause an error, in this instance.
	/// </summary>
	/// <param name="collider"></param>
	/// <returns></returns>
	public static Bounds CalculateLocalSpaceBounds(Collider collider)
	{
		// The result is in the collider's local space and ignores scale. A null or unsupported
		// collider logs an error and yields a zero-size box at the origin.
		Vector3 size = Vector3.zero;
		Vector3 center = Vector3.zero;
		if (collider != null)
		{
			BoxCollider box;
			if ((box = collider as BoxCollider) != null)
			{
				BoxCollider colBox = box;
				center = colBox.center;
				size = colBox.size;
			}
			else
			{
				MeshCollider mesh;
				if ((mesh = collider as MeshCollider) != null)
				{
					MeshCollider filter = mesh;
					Bounds boundingBox = filter.sharedMesh.bounds;
					center = boundingBox.center;
					size = boundingBox.size;
				} else {
					SphereCollider sphere;
					if ((sphere = collider as SphereCollider) != null) {
						SphereCollider s = sphere;
						center = s.center;
						// A sphere becomes a cube as wide as its diameter: radius 0.5 gives size
						// (1, 1, 1).
						float diameter = s.radius * 2;
						size = new Vector3(diameter, diameter, diameter);
					} else {
						CapsuleCollider capsule;
						if ((capsule = collider as CapsuleCollider) != null) {
							CapsuleCollider cap = capsule;
							center = cap.center;
							float diameter = cap.radius * 2;
							// Height runs along the capsule axis and diameter across it. Height 2,
							// radius 0.25 and direction Y give (0.5, 2, 0.5). A direction outside
							// 0..2 leaves size zero.
							switch (cap.direction) {
								case CAPSULE_DIRECTION_X:
								size = new Vector3(cap.height, diameter, diameter);
								break;
							case CAPSULE_DIRECTION_Y:
								size = new Vector3(diameter, cap.height, diameter);
								break;
							case CAPSULE_DIRECTION_Z:
								size = new Vector3(diameter, diameter, cap.height);
								break;
							}
						} else {
							Debug.LogError(string.Format("Can't deduce size, unknown collider: {0}", collider), collider);
						}
					}
				}
			}
		}
		else
		{
			Debug.LogError(string.Format("Can't deduce size, unknown collider: {0}", collider), collider);
		}
		return new Bounds(center, size);
	}

/// <summary>
/// Gets the capsule collider points in world space in the form of the HEADs (endcaps of the capsule).
/// </summary>
/// <param name="cc">The capsule.</param>
/// <param name="point0">Point0.</param>
/// <param name="point1">Point1.</param>
public static void GetCapsuleColliderPoints(CapsuleCollider cc, out Vector3 point0, out Vector3 point1)
{
    // Each point lies height/2 - radius from the center along the axis, at the centre of an end
    // sphere. Height 2 and radius 0.5 put the points 0.5 either side.
    Quaternion rotation = cc.transform.rotation;
    point0 = cc.transform.position;
    point1 = point0;
    // Any direction other than 0 or 1 is treated as Z.
    if (cc.direction == 0)
    {
        point0 += rotation * (new Vector3((cc.height / 2f) - cc.radius, 0, 0) + cc.center);
        point1 += rotation * (new Vector3(-((cc.height / 2f) - cc.radius), 0, 0) + cc.center);
    }
    else if (cc.direction == 1)
    {
        point0 += rotation * (new Vector3(0, cc.height / 2f - cc.radius, 0) + cc.center);
        point1 += rotation * (new Vector3(0, -(cc.height / 2f - cc.radius), 0) + cc.center);
    }
    else
    {
        point0 += rotation * (new Vector3(0, 0, (cc.height / 2f) - cc.radius) + cc.center);
        point1 += rotation * (new Vector3(0, 0, -((cc.height / 2f) - cc.radius)) + cc.center);
    }
}

/// <summary>
/// Calculates the bounds in terms of the colliders spaced under the parent.
/// 
/// Colliders that are null or don't match a supported collider type will be ignored.
/// 
/// If no bounds are returned, all colliders might be null, or not match a supported type.
/// </summary>
/// <param name="parent"></param>
/// <param name="colliders"></param>
/// <returns></returns>
public static Bounds CalculateBoundsSpacedUnderParent(Transform parent, IReadOnlyList<Collider> colliders)
{
	// Each collider's local box is carried into parent space by parent.worldToLocal *
	// collider.localToWorld, then merged.
	Matrix4x4 worldToLocalMatrix = parent.worldToLocalMatrix;
	Bounds bounds;
		// Encapsulate only grows this zero-size box at the origin, so the result always includes
		// the parent's origin. With no usable colliders it stays that empty box.
		bounds = new Bounds();
	
		foreach(Collider collider in colliders) {
			if (collider == null) {
				continue;
			}
			Matrix4x4 parentToLocalMatrix = worldToLocalMatrix * collider.transform.localToWorldMatrix;
			Bounds transformedBounds = Utils.GetTransformedBounds(CalculateLocalSpaceBounds(collider), parentToLocalMatrix);
			bounds.Encapsulate(transformedBounds);
		}
	return bounds;
}
}
