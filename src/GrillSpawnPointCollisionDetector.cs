/*
 * Keeps a list of the movables currently inside this trigger. One movable can own several
 * colliders, so colliderCounts tracks how many of them are inside, and the list entry goes only
 * when the last one leaves. Colliders on the PredictCollision layer are ignored on both enter and
 * exit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GrillSpawnPointCollisionDetector : MonoBehaviour
{
	[SerializeField] private List<MovablePhysics> collidingObjects;
	
	private readonly Dictionary<MovablePhysics, int> colliderCounts = new Dictionary<MovablePhysics, int>();
	
	public List<MovablePhysics> CollidingObjects => collidingObjects;
	
	/// <summary>
	/// True when every tracked movable is among the MovablePhysics components in the given object's
	/// hierarchy; an empty list gives true.
	/// </summary>
	public bool IsRegisteredColliderContainsInObject(GameObject gameObject)
	{
		var colliders = gameObject.GetComponentsInChildren<MovablePhysics>();
		for (int i = 0; i < CollidingObjects.Count; i++)
		{
			if (!colliders.Contains(CollidingObjects[i]))
			{
				return false;
			}
		}
		
		return true;
	}

	private void OnTriggerEnter(Collider other)
	{	
		MovablePhysics colliderMovable = other.GetComponentInParent<MovablePhysics>();
		if (other.gameObject.layer == LayerMask.NameToLayer("PredictCollision"))
		{
			return;
		}
		
		if (colliderMovable != null)
		{
			// A missing key leaves count at 0, so the first collider stores 1.
			colliderCounts.TryGetValue(colliderMovable, out int count);
			colliderCounts[colliderMovable] = count + 1;
			if (!collidingObjects.Contains(colliderMovable))
			{
				collidingObjects.Add(colliderMovable);
			}
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		MovablePhysics colliderMovable = other.GetComponentInParent<MovablePhysics>();
		if (other.gameObject.layer == LayerMask.NameToLayer("PredictCollision"))
		{
			return;
		}
		
		if (colliderMovable != null)
		{
			colliderCounts.TryGetValue(colliderMovable, out int count);
			// A movable with two colliders inside goes from 2 to 1 here and leaves both
			// collections only on the next exit.
			if (count > 1)
			{
				colliderCounts[colliderMovable] = count - 1;
			}
			else
			{
				colliderCounts.Remove(colliderMovable);
				collidingObjects.Remove(colliderMovable);
			}
		}
	}
}
