/*
 * A clickable bell that starts a new pizza order. A left click notifies Clicked subscribers first.
 * Unless a press animation is running or ordering is unavailable, it then either starts the
 * one-shot override template or draws an order for the player's tier. The draw uses the known,
 * usable dough, sauce and product lists. A successful draw runs a coroutine that presses the
 * moving part in and back out, with underChange blocking clicks until it ends. The bell registers
 * with the kitchen object container on Awake and unregisters on destroy.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using Pizza;
using System;
using System.Collections;
using UnityEngine;
using LanleTix;

namespace Pizza
{
	public class Bell : Clickable
	{
		public event Action Clicked;

		[SerializeField]
		private Transform movingPart;

		[SerializeField]
		private Vector3 localMove;

		[SerializeField]
		private float animationDuration = 0.2f;

		private bool underChange;

		private bool orderingLocked;

		/// <summary>
		/// True only when the orders manager allows ordering, the day flow can take orders, and
		/// SetOrderingLocked has not locked it; a missing service, manager or flow counts as false.
		/// </summary>
		public bool OrderingEnabled => Game.Services.GetService<PizzaService>()?.OrdersManager?.OrderingEnabled == true
									   & Game.CurrentPizzaGameService.PizzaDayFlow?.CanTakeOrders == true &&
									   !orderingLocked;

		public PizzaOrderTemplate OverriddenPizzaorderTemplateToStart { get; set; }

		public void SetOrderingLocked(bool locked)
		{
			orderingLocked = locked;
		}
		
		public override void Awake()
		{
			base.Awake();
			Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
		}

		public override void OnLeftClick()
		{
			// Subscribers hear every click, even one that is then refused by the guard below.
			Clicked?.Invoke();

			if (underChange || !OrderingEnabled)
				return;

			var ordersManager = Game.Services.GetService<PizzaService>()?.OrdersManager;
			var recipesManager = Game.Services.GetService<PizzaService>()?.RecipesManager;
			var playerStats = Game.Services.GetService<PizzaService>()?.PlayerStats;

			if (OverriddenPizzaorderTemplateToStart != null)
			{
				ordersManager.StartOrder(OverriddenPizzaorderTemplateToStart,
					recipesManager.GetKnownAndUsableDoughRecipes(),
					recipesManager.GetKnownAndUsableSauceRecipes(), PizzaProductsManager.Me.GetAvailableAndUsableProductsIDs(), false);
				// The override is used by exactly one click, after which clicks go back to drawing
				// orders.
				OverriddenPizzaorderTemplateToStart = null;
				return;
			}

			if (ordersManager != null && recipesManager != null && playerStats != null &&
				ordersManager.DrawAndStartOrder(playerStats.GetPlayerTier(), recipesManager.GetKnownAndUsableDoughRecipes(),
					recipesManager.GetKnownAndUsableSauceRecipes(),
					PizzaProductsManager.Me.GetAvailableAndUsableProductsIDs(), false, out _,
					out PizzaOrder startedOrder, ordersManager.LastOrderDrawn))
			{
				Debug.Log(startedOrder.Debug());
				StartCoroutine(ClickAnimation());
			}

			// This sound plays whenever the guard is passed, whether or not an order was actually
			// drawn.
			MasterAudio.PlaySoundAndForget("NewOrder");
		}

		private IEnumerator ClickAnimation(bool playSound = true)
		{
			underChange = true;
			if (playSound)
			{
				PlaySound();
			}

			// Each half of animationDuration moves the part by localMove: with 0.2 it goes in over
			// 0.1 s and back over 0.1 s, ending at its start once the first tween has finished.
			movingPart.DOLocalMove(movingPart.localPosition - localMove, animationDuration / 2);

			yield return new WaitForSeconds(animationDuration / 2);

			movingPart.DOLocalMove(movingPart.localPosition + localMove, animationDuration / 2);

			yield return new WaitForSeconds(animationDuration / 2);

			underChange = false;
		}

		public void PlaySound()
		{
			MasterAudio.PlaySound3DAtTransformAndForget("NewOrder", transform);
		}

		private void Update()
		{
			if (!underChange && Game.KitchenServices.KitchenInput.CurrentHovered == this && OrderingEnabled)
			{
				Game.Input.LeftClick.GetButtonDown(true, "pizza_next_order");
			}
		}

		protected virtual void OnDestroy()
		{
			Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
		}
	}
}
