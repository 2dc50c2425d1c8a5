/*
 * Stops matching movables dead: when a collider, or a collider under an IMovable parent, enters
 * this trigger with its AssetId listed, its rigidbody velocity is set to zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class MovableStopper : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		IMovable movable = other.GetComponent<IMovable>();
		if (movable.IsNull())
		{
			movable = other.GetComponentInParent<IMovable>();
			if (movable.IsNull())
			{
				return;
			}
		}
		if (this.assetIdsToBlock.Contains(movable.AssetId))
		{
			movable.PhysicsController.MoveRigidbody.velocity = Vector3.zero;
		}
	}

	[SerializeField]
	private List<int> assetIdsToBlock;
}
