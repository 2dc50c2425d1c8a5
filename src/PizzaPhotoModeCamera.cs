/*
 * Keeps photo mode closed while a pizza decoration flow from the kitchen object container is
 * running; otherwise the base camera's rule decides.
 */
using Pizza;
using Pizza.Decoration;
using UnityEngine;

public class PizzaPhotoModeCamera : PhotoModeCamera
{
	public override bool CanBeOpened
	{
		get
		{
			PizzaDecorationFlowManager decorationFlowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
			if (decorationFlowManager != null && decorationFlowManager.IsRunning)
			{
				return false;
			}
			return base.CanBeOpened;
		}
	}
}
