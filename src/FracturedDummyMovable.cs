/*
 * A dummy movable that can be picked up in groups. Hover and click extend to other movables with
 * the same asset id within the input service's hover range, but only while a container is held.
 * Without a range or a container, it behaves as a single pick. On every move its kinematic state
 * is set for hand or table, and its contains-trigger is switched off until the end of that frame.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using LanleTix;

public class FracturedDummyMovable : DummyMovable, IRangeMultiSelectable
{
	public int childId;

	public override void Update()
	{
		base.Update();
		if (IsHovered && Player.Me.ActiveContainer != null && !Player.Me.ActiveContainer.IsAPlate())
		{
			Game.Input.LeftClick.GetButtonDown(true, "tut_pickup");
		}
	}

	public override MovableSave SaveMovable()
	{
		// Returns null instead of a save record.
		return null;
	}

	public override void OnMoveEnd(SpawnPoint to, Vector3 offset)
	{
		base.OnMoveEnd(to, offset);
		// The kinematic setting is chosen by the destination, using the controller's in-hand or
		// on-table value.
		PhysicsController.MoveRigidbody.IsKinematicExtended(to.InHand ? PhysicsController.kinematicInHand : PhysicsController.kinematicOnTable);
		StartCoroutine(ResetContainsTrigger());
	}

	private IEnumerator ResetContainsTrigger()
	{
		PhysicsController.myContainsTrigger.enabled = false;
		yield return new WaitForEndOfFrame();
		PhysicsController.myContainsTrigger.enabled = true;
	}

	public override void OnLeftClick()
	{
		if (!IsMoving && !IsAttachedToMovableInHand)
		{
			IKitchenInputService kitchenInput = Game.KitchenServices.KitchenInput;
			// Holding a movable that is not a container blocks picking.
			if (Player.Me.ActiveMovable != null && !(Player.Me.ActiveContainer != null))
			{
				return;
			}
			if (kitchenInput.hoverRange <= 0f || Player.Me.ActiveContainer == null)
			{
				LanleTix.Singleton<ActionsManager>.Me.Pick(this, null, null, true, true);
				return;
			}
			// Picks every movable in range at once, then refreshes hover so the highlight matches
			// what is left.
			LanleTix.Singleton<ActionsManager>.Me.Pick(GetMovablesInRange(this, kitchenInput.hoverRange, kitchenInput.HoverAllTypes, false));
			Game.KitchenServices.KitchenInput.RefreshHover();
		}
	}

	public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
	{
		if (IsAttachedToMovableInHand)
		{
			// While attached to the held movable, hover is forced off with the range search
			// disabled.
			base.OnHover(false, false, false);
		}
		else
		{
			if (IsMoving)
			{
				return;
			}
			IKitchenInputService kitchenInput = Game.KitchenServices.KitchenInput;
			if (IsHovered == over && kitchenInput.LastHovered == this)
			{
				return;
			}
			// The range branch runs only for the current or last hovered object. The `&` behaves
			// as a logical AND here.
			if (kitchenInput.hoverRange > 0f && (((over && kitchenInput.CurrentHovered == this) || (!over && kitchenInput.LastHovered == this)) & lookForRange))
			{
				kitchenInput.hoveredRangeClickables = (from Clickable clickable in GetMovablesInRange(this, kitchenInput.hoverRange, kitchenInput.HoverAllTypes, false)
					select clickable).ToList();
				{
					foreach (Clickable hoveredRangeClickable in kitchenInput.hoveredRangeClickables)
					{
						// Passing false for the range flag stops each neighbour from starting its
						// own range search.
						hoveredRangeClickable.OnHover(over, beforeClick, false);
					}
					base.OnHover(over, beforeClick);
					return;
				}
			}
			base.OnHover(over, beforeClick);
		}
	}

	public bool CanRangeMultiSelectStateWise(IMovable otherMovable = null)
	{
		return true;
	}

	public bool CanRangeMultiSelectTypeWise(IMovable otherMovable = null)
	{
		if (otherMovable != null)
		{
			// Only movables with the same asset id are grouped. A null argument is accepted.
			return otherMovable.AssetId == base.AssetId;
		}
		return true;
	}
}
