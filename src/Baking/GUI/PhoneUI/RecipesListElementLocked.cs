/*
 * Recipe row that may be locked. While the recipe is locked, the row shows the locked-only objects
 * with the bake-point cost, and the details button does nothing. Once unlocked, those objects
 * hide, the details listener is attached, and the hashtag area shifts through the mask's top
 * offset and the tag layout's top padding. Buying unlocks the recipe only when the player has
 * enough bake points.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI
{
	public class RecipesListElementLocked : RecipesListElement
	{
		[SerializeField] private Button buyButton;

		[SerializeField] private TextMeshProUGUI cost;

		[SerializeField] private List<GameObject> hideWhenUnlocked;

		[SerializeField] private RectTransform bottommask;

		[SerializeField] private float HashtagsOffsetWhenUnlocked;

		[SerializeField] private float HashtagsOffsetWhenLocked;

		[SerializeField] private int HashtagspaddingWhenLocked;

		[SerializeField] private int HashtagspaddingWhenUnlocked;

		public int CurrentRecipeID { get; private set; }

		/// <summary>
		/// Skips base.Awake, so the details listener is added only when HandleVisibleObjects sees
		/// the recipe unlocked.
		/// </summary>
		protected override void Awake()
		{
			buyButton?.onClick.AddListener(BuyRecipe);
		}

		private void HandleVisibleObjects(bool isUnlocked)
		{
			// Changes only the top edge offset of the mask; the x value is kept.
			bottommask.offsetMax = new Vector2(bottommask.offsetMax.x, isUnlocked ? HashtagsOffsetWhenUnlocked : HashtagsOffsetWhenLocked);
			tags.GetComponent<VerticalLayoutGroup>().padding.top = (isUnlocked ? HashtagspaddingWhenUnlocked : HashtagspaddingWhenLocked);
			hideWhenUnlocked.ForEach(delegate(GameObject x)
			{
				x.SetActive(!isUnlocked);
			});
			TriggerDetailsButton(isUnlocked);
			if (!isUnlocked)
			{
				cost.SetText(Game.Configurations.Baking.ContentUnlock.GetContentUnlockBakePoints(ContentUnlockType.Recipe, CurrentRecipeID).ToString());
			}
		}

		public override void SetData(CakeRecipe cakeRecipe)
		{
			// HandleVisibleObjects and BuyRecipe read CurrentRecipeID for the unlock state and the
			// cost.
			CurrentRecipeID = cakeRecipe.ID;
			base.SetData(cakeRecipe);
			HandleVisibleObjects(global::Game.Services.GetService<BakingService>().ContentUnlock.IsUnlocked(ContentUnlockType.Recipe, CurrentRecipeID));
		}

		private void BuyRecipe()
		{
			// When points are short, nothing happens and the row stays locked.
			if (global::Game.Services.GetService<BakingService>().ContentUnlock.HasEnoughBakePointsToUnlock(ContentUnlockType.Recipe, CurrentRecipeID))
			{
				global::Game.Services.GetService<BakingService>().ContentUnlock.UnlockForBakePoints(ContentUnlockType.Recipe, CurrentRecipeID);
				HandleVisibleObjects(isUnlocked: true);
			}
		}
	}
}
