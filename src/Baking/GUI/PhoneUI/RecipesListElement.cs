/*
 * One row of a recipe list. SetData fills the name, icon, difficulty sprite and a hashtag area
 * from a CakeRecipe, and the details button raises OnSelect with the recipe's ID. Subclasses
 * attach or detach that listener through TriggerDetailsButton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI
{
	public class RecipesListElement : MonoBehaviour
	{
		[SerializeField] protected AutoLocalizedTextMeshProUGUI cakeName;

		[SerializeField] protected Image cakeIcon;

		[SerializeField] protected FormattedHashTagsArea tags;

		[SerializeField] protected Button detailsButton;

		[SerializeField] private Image difficultyIcon;

		[SerializeField] private List<Sprite> difficultySprites;

		protected int cakeRecipeID;

		protected CakeRecipe targetRecipe;

		public event Action<int> OnSelect;

		protected virtual void Awake()
		{
			TriggerDetailsButton(enable: true);
		}

		protected void TriggerDetailsButton(bool enable)
		{
			if (enable)
			{
				detailsButton?.onClick.AddListener(ShowRecipeDetails);
			}
			else
			{
				detailsButton?.onClick.RemoveListener(ShowRecipeDetails);
			}
		}

		public virtual void SetData(CakeRecipe cakeRecipe)
		{
			targetRecipe = cakeRecipe;
			cakeRecipeID = cakeRecipe.ID;
			cakeName.text = CakeRecipe.prefix + cakeRecipe.ID;
			cakeIcon.sprite = cakeRecipe.image;
			// Main hashtags are ordered by their localized text and passed with bestFit false, so
			// SplitTags fills lines in that order.
			List<string> tags = (from x in global::Game.Configurations.Baking.HashtagsConfiguration.GetMainHashtagsFromRecipe(cakeRecipe, true)
				orderby Localization.GetBakingHashtag(x)
				select x).ToList();
			this.tags.CreateTags(tags, null, bestFit: false);
			// The difficulty enum value indexes difficultySprites, so the list needs one sprite
			// per difficulty, in enum order.
			difficultyIcon.sprite = difficultySprites[(int)cakeRecipe.CakeRecipeDifficulty];
		}

		protected void ShowRecipeDetails()
		{
			this.OnSelect?.Invoke(cakeRecipeID);
		}

		/// <summary>
		/// Toggles the pin: pinning the recipe that is already pinned unpins it, and any other
		/// recipe replaces the current pin.
		/// </summary>
		public void PinRecipeAction()
		{
			if (PhoneController.Me.PinnedElement == targetRecipe)
			{
				PhoneController.Me.UnpinCurrentElement();
			}
			else
			{
				PhoneController.Me.PinElement(targetRecipe);
			}
		}
	}
}
