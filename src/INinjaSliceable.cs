/*
 * Slices an object along a direction with an impact force, with a flag for resetting velocity
 * before impact.
 */
using UnityEngine;

public interface INinjaSliceable
{
	void Slice(Vector3 sliceDirection, float impactForceMagnitude, bool resetVelocityBeforeImpact);
}
