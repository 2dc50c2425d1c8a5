using UnityEngine;
using Pizza;

namespace CS.CookingSchool
{
	public class CSTSPizzaCheckoutStandClickLocked : MonoBehaviour, ICookSchoolTaskSetupElement
	{
		[SerializeField] private bool clickLocked;

		/// <summary>
		/// Sets whether the click on the tablet in the pizzeria is locked so player can't choose the meal
		/// </summary>
		[ContextMenu("Apply")]
		public void Apply()
		{
			// Both lookups are null-conditional, so when no kitchen services or container exist
			// this does nothing.
			PizzaCheckoutWindow checkoutWindow = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaCheckoutWindow>();

			if (checkoutWindow != null)
				checkoutWindow.CheckoutSpawnpoint.IsLocked = clickLocked;
		}
	}
}
