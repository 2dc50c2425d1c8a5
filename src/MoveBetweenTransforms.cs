/*
 * Cycles this object through a list of destination transforms, either instantly or with a tween.
 * Objects listed for the current stop are hidden there and shown again when the object leaves.
 * Awake snaps to the first destination. After that, MoveToNext advances with wrap-around; Update
 * calls it when this object is hovered and the drawer action button is pressed. isMoving blocks
 * new moves until the tween's completion callback updates the index and raises OnMoveEnd.
 * CheckCollisionAtNextPosition tests the box checker for the next index and outlines any blocking
 * objects in red.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DarkTonic.MasterAudio;
	
using UnityEngine;
using UnityEngine.Serialization;
	
	

/// <summary>
/// Moves between two transforms on command. Primarily used for the register drawer moving
/// in the Decoration department.
/// </summary>
public class MoveBetweenTransforms : MonoBehaviour
{					
	/// <summary>
	/// Destinations and collision checkers are paired by index, so checker n guards destination n.
	/// </summary>
	[SerializeField]
	protected List<DestinationsData> destinations = new List<DestinationsData>();
	[SerializeField]
	protected List<BoxCollider> destinationCollisionCheckers = new List<BoxCollider>();

	[SerializeField]
	protected Transform ignoreCollidersUnder;
	[SerializeField]
	private float moveTime = 0.7f;
	[SerializeField]
	private string moveSound = "container_takefrommachine";
	[SerializeField]
	private float moveSoundDelayTime;

	public event Action OMoveStart;
	public event Action OnMoveEnd;

	protected bool isMoving;

	protected int currentPositionIndex;

	public bool CanBeMoved => !isMoving;

	[Serializable]
	public class DestinationsData
	{								
		public Transform Destination => destinationTransform;
		
		[SerializeField]
		private Transform destinationTransform;
		[SerializeField]
		private List<GameObject> disableAtPosition = new List<GameObject>();

		public void TriggerObjects(bool value)
		{
			foreach (var disabledObject in disableAtPosition)
			{
				disabledObject.SetActive(value);
			}
		}
	}

	protected virtual void Awake()
	{
		MoveToPositionImmediate(0);
	}

	protected void MoveToPositionImmediate(int positionIndex)
	{
		if (destinations.Count > positionIndex)
		{
			// Objects hidden at the stop being left are re-enabled before the index changes. In
			// Awake both indices are 0, so the first stop's objects are shown and then hidden
			// again.
			destinations[currentPositionIndex].TriggerObjects(true);
			transform.position = destinations[positionIndex].Destination.position;
			
			currentPositionIndex = positionIndex;
			destinations[currentPositionIndex].TriggerObjects(false);
		}
	}

	protected void MoveToPosition(int positionIndex)
	{
		if (destinations.Count > positionIndex && !isMoving)
		{
			isMoving = true;
			OMoveStart?.Invoke();
			destinations[currentPositionIndex].TriggerObjects(true);
			
			// The index and the hidden objects change only when the tween completes, so during the
			// move currentPositionIndex still names the old stop.
			transform.DOMove(destinations[positionIndex].Destination.position, moveTime).OnComplete(() =>
			{
				currentPositionIndex = positionIndex;
				destinations[currentPositionIndex].TriggerObjects(false);
				isMoving = false;
				OnMoveEnd?.Invoke();
			});
		}
	}

	private int GetNextIndex()
	{
		// Wraps to 0 after the last stop: with three destinations, index 2 gives 0.
		if (currentPositionIndex + 1 >= destinations.Count)
		{
			return 0;
		}
		return currentPositionIndex + 1;
	}

	public void MoveToNext()
	{
		MoveToPosition(GetNextIndex());
		MasterAudio.PlaySound3DAtTransform(moveSound, transform, delaySoundTime: moveSoundDelayTime);
	}

	public bool CheckCollisionAtNextPosition(Type[] collisionTypes)
	{
		int nextIndex = GetNextIndex();
		// Without a checker for the next index, the move counts as unblocked.
		if (destinationCollisionCheckers.Count <= nextIndex)
		{
			return false;
		}
		var collision = CollisionCheckHelpers.CheckCollision(
			destinationCollisionCheckers[nextIndex],
			collisionTypes,
			new List<Collider>(),
			ignoreCollidersUnder,
			out var collidedObjects);
		foreach (var pair in collidedObjects)
		{
			foreach (var go in pair.Value)
			{
				var clickable = go.GetComponent<Clickable>();
				clickable?.ShowRedOutline();
				clickable?.HideOutlineAfterTime(1.5f);
			}
		}
		return collision;
	}

    private void Update()
    {
		if (Game.KitchenServices.KitchenInput.CurrentHovered == this && !isMoving)
		{
			if (Game.Input.SpecialAction.GetButtonDown(true, "move_decoration_drawer"))
			{
				MoveToNext();
			}
		}
    }
}
