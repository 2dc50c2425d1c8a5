/*
 * In pizza mode outside sandbox, hovering a purchasable object shows the neutral money indicator
 * and bumps its visibility every frame, unless the monitor is animating.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Baking;
using Baking.ProductSpawner;

using LanleTix;

namespace Pizza
{
	public class GUIPizzaMoneyMonitor : GUIMoneyMonitor
	{
		/// <summary>
		/// Matched on the exact runtime type through GetType, so a subclass of a listed type does
		/// not count unless it is listed itself.
		/// </summary>
		private HashSet<Type> PurchasableTypes { get; set; } = new HashSet<Type>()
		{
			typeof(Product),
			typeof(ProductPlate),
			typeof(InfinityProductPlate),
			typeof(InfiniteProductSpawner),
			typeof(PizzaHerbsProduct),
			typeof(Stack)
		};

        protected override void Update()
		{
			base.Update();
			// TEMP only for now to not fight with bakery's monitor
			if (!this.isAnimating && this.ShouldShowMoneyIndicator())
			{
				this.ShowNeutral();
				this.BumpVisibility();
			}
		}

		private bool ShouldShowMoneyIndicator()
		{
			if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Pizza) ||
			    LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				return false;
			}

			return IsHoveredClickableCorrect();
		}

		private bool IsHoveredClickableCorrect()
		{
			if (Game.KitchenServices.KitchenInput.hoveredClickable == null)
			{
				return false;
			}

			return this.PurchasableTypes.Contains(Game.KitchenServices.KitchenInput.hoveredClickable.GetType());
		}
	}
}
