// Stand-in for Ultimate Fracturing: a chunk of a fractured object that can be detached and then falls freely; nothing is simulated.
using UnityEngine;

public class FracturedChunk : MonoBehaviour
{
	private bool isDetached;

	/// <summary>
	/// Frees the chunk from its fractured object: it leaves the object's hierarchy and its rigidbody
	/// stops being kinematic. checkStructureIntegrity is accepted; there is no structure to check here.
	/// </summary>
	public void DetachFromObject(bool checkStructureIntegrity = true)
	{
		if (isDetached)
		{
			return;
		}
		isDetached = true;
		transform.SetParent(null, true);
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null)
		{
			body.isKinematic = false;
		}
	}
}
