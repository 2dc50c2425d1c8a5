/*
 * Trade entry for a recipe that the caravan offers. It is always caravan-owned, never counted and
 * carries no radiation, so its action is gated only by player cash. The price is the recipe's
 * unlock cost. The name is one fixed localization id for all recipes, and the description, which
 * is also what search uses, comes from a key built from the recipe ID.
 */
using UnityEngine;
using Configuration;

namespace Shelter.GUI.CaravanTrade
{
	public class GUICaravanTradeListElementRecipeData : GUICaravanTradeListElementData
	{
		private readonly System.Action<GUICaravanTradeListElementRecipeData> action;

		public Recipe Recipe { get; }

		public override Sprite Icon => Recipe.image;

		public override string NameLocId => "DLC_CC_tag_Recipe";

		public override string ExtrasShort => string.Empty;

		/// <summary>
		/// The key is "recipe_" plus the recipe ID, e.g. ID 7 gives "recipe_7".
		/// </summary>
		public override string ExtrasLong => Localization.Get($"recipe_{Recipe.ID}");

		public override bool IsQuantifiable => false;

		public override int Quantity => 0;

		public override float RawPrice => Recipe.UnlockCost;

		public override int RadiationLevel => NO_RAD;

		public override string SearchString => ExtrasLong;

		public override bool IsNew => Game.CurrentShelterGameService.Trade.IsRecipeRecentlyUnlocked(Recipe);

		public GUICaravanTradeListElementRecipeData(Recipe recipe, System.Action<GUICaravanTradeListElementRecipeData> action) : base(ShopItemOwnership.Caravan)
		{
			Recipe = recipe;
			this.action = action;
		}

		public override void Action() { action?.Invoke(this); }
	}
}
