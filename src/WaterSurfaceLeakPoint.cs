/*
 * Each frame while its owner's water surface is active, the point casts a ray upward and reports
 * the liquid depth above it. If it sits under the surface of an outer container, the depth goes to
 * that container's water; otherwise it goes to its own surface. WaterSurfaceLeakController picks
 * its spout destination among the neighbours.
 */
using UnityEngine;

public class WaterSurfaceLeakPoint : MonoBehaviour
{
	public WaterSurfaceLeakPoint[] NeighnourLeakPoints;

	public IFluidContainer OwnerContainer { get; set; }

	public WaterSurface OwnerSurface { get; set; }

	public void Update()
	{
		if (OwnerContainer == null || !OwnerContainer.WaterSurface.Active)
		{
			return;
		}
		RaycastHit hitInfo;
		bool leaksIntoOuterContainer = false;
		Container containsTriggerContainer = OwnerContainer.PhysicsController.ContainsTriggerContainer;
		if (containsTriggerContainer != null && containsTriggerContainer.water != null && containsTriggerContainer.water.waterSurfaceCollider != null)
		{
			WaterSurface water = containsTriggerContainer.water;
			// Hits closer than 0.001 don't count, and a valid outer hit skips the own-surface
			// check below.
			if (water.waterSurfaceCollider.Raycast(new Ray(base.transform.position, Vector3.up), out hitInfo, 10f) && hitInfo.distance > 0.001f)
			{
				water.OnLeakOtherOutsideFromSource(hitInfo.distance, OwnerContainer);
				leaksIntoOuterContainer = true;
			}
		}
		if (!leaksIntoOuterContainer && OwnerSurface.waterSurfaceCollider.Raycast(new Ray(base.transform.position, Vector3.up), out hitInfo, 10f) && hitInfo.distance > 0f)
		{
			// Depth is capped at 0.1, so a surface 0.3 above the point reports 0.1.
			OwnerSurface.OnLeakFromSource(Mathf.Clamp(hitInfo.distance, 0f, 0.1f));
		}
	}

	private void OnDrawGizmosSelected()
	{
		WaterSurfaceLeakPoint[] neighnourLeakPoints = NeighnourLeakPoints;
		foreach (WaterSurfaceLeakPoint waterSurfaceLeakPoint in neighnourLeakPoints)
		{
			Gizmos.DrawLine(base.transform.position, waterSurfaceLeakPoint.transform.position);
		}
	}
}
