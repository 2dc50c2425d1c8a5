/*
 * Receives virtual product sphere hits and decides whether a given collider counts as a valid hit.
 */
using UnityEngine;

public interface IVirtualSphereHitHandler
{
	void OnVirtualProductSphereHit(VirtualProductSphereTrigger sphere);

	bool IsSphereHitColliderValid(Collider collider);
}
