/*
 * Shows a regular customer's preferred ingredient while they head to checkout, then swaps it for a
 * dish rating once checkout finishes. Activate subscribes to the behaviour's CheckoutFinished
 * event and shows the panel only in the early movement states. The handler hides the icon, shows
 * the score and starts a coroutine that calls Deactivate after dishRatingDisplayTime seconds.
 * Deactivate unsubscribes, drops the behaviour and hides the panel, so the same panel can be
 * handed another customer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Customers
{
	public sealed class SushiCustomerRegularBehaviourGUI : SushiCustomerGUI
	{
		[SerializeField]
		private GUISushiDishRatingControl dishRating = null;

		[SerializeField]
		private Image preferredIngredientIcon = null;

		[SerializeField]
		private float dishRatingDisplayTime = 1.5f;

		private RegularCustomerBehaviour observedBehaviour;

		public override bool IsActive { get; protected set; }

		public override bool IsValidForBehaviour(ICustomerBehaviour customerBehaviour) =>
			customerBehaviour is RegularCustomerBehaviour;

		public override void Activate(ICustomerBehaviour customerBehaviour)
		{
			IsActive = true;

			// The cast throws for any other behaviour type; IsValidForBehaviour is the check that
			// rules that case out.
			observedBehaviour = (RegularCustomerBehaviour)customerBehaviour;
			observedBehaviour.CheckoutFinished += ObservedBehaviourOnCheckoutFinished;

			// Customers already past these states get a hidden panel, but IsActive stays true and
			// the subscription stays until Deactivate.
			if (observedBehaviour.CurrentState
				is RegularCustomerBehaviourData.State.JustSpawned
				or RegularCustomerBehaviourData.State.MovingToCheckout
				or RegularCustomerBehaviourData.State.MovingTowardsCheckout)
			{
				RefreshPreferredIngredientIcon();
				dishRating.gameObject.SetActive(false);

				gameObject.SetActive(true);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}

		public override void Deactivate()
		{
			// The null check lets Deactivate run twice, for example from the hide coroutine after
			// an outside call, without touching a released behaviour.
			if (observedBehaviour != null)
			{
				observedBehaviour.CheckoutFinished -= ObservedBehaviourOnCheckoutFinished;
				observedBehaviour = null;
			}

			gameObject.SetActive(false);
			IsActive = false;
		}

		private void ObservedBehaviourOnCheckoutFinished(float score)
		{
			preferredIngredientIcon.enabled = false;

			dishRating.Show(score);
			dishRating.gameObject.SetActive(true);
			StartCoroutine(HideAfterDelay(dishRatingDisplayTime));
		}

		private void RefreshPreferredIngredientIcon()
		{
			ProductGroup preferredProduct = Game.Configurations.Common.Products.GetProductByID(observedBehaviour.PreferredIngredientId);
			Sprite icon = preferredProduct != null ? preferredProduct.icon : null;

			preferredIngredientIcon.sprite = icon;
			// The Image is turned off when no sprite is found, for example when the id matches no
			// product group, so no empty box is drawn.
			preferredIngredientIcon.enabled = icon != null;
		}

		private System.Collections.IEnumerator HideAfterDelay(float delay)
		{
			yield return new WaitForSeconds(delay);

			Deactivate();
		}
	}
}
