/*
 * When the hand's physics joint breaks, the held movable, if any, is thrown, and player movement
 * and clicking are re-enabled.
 */
using UnityEngine;
using LanleTix;

public class PlayerHandJoint : MonoBehaviour
{
	public IMovable movable;

	private void OnJointBreak(float breakForce)
	{
		OnPlayerHandJointBreak(movable);
	}

	public static void OnPlayerHandJointBreak(IMovable movable)
	{
		if (movable != null)
		{
			Singleton<ActionsManager>.Me.Throw(movable);
		}
		Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
		Game.KitchenServices.KitchenInput.EnableClick();
	}
}
