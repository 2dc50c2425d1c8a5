/*
 * Looks up the movement rigidbody on this GameObject on first access and caches it in the
 * inherited field.
 */
using UnityEngine;

public class MovablePhysicsStudioAccessories : MovablePhysics
{
	public override Rigidbody MoveRigidbody
	{
		get
		{
			if (moveRigidbody == null)
			{
				moveRigidbody = GetComponent<Rigidbody>();
			}
			return moveRigidbody;
		}
	}
}
