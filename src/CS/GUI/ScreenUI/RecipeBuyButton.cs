/*
 * Wraps a plain Unity button as the buy control for one recipe. The constructor hooks Buy to the
 * click, hides the button if the recipe is already known and prints the skill-scaled unlock cost.
 * Update, called by the owner, enables and tints the button by CanBeUnlocked while it is visible.
 * Buy unlocks without charge, subtracts the scaled cost itself, hides the button and raises OnBuy.
 */
using WI;
namespace CS.GUI.ScreenUI
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	public class RecipeBuyButton
	{
		public Button Button;
		public Image CurrencyIcon;
		public Image FameIcon;
		public Text CostText;
		public Text FameText;

		public Recipe Recipe;

		public event Action OnBuy;

		public RecipeBuyButton(Recipe r, Button button, Text costText, Image currencyIcon)
		{
			Recipe = r;
			Button = button;
			CostText = costText;
			CurrencyIcon = currencyIcon;

			Button.onClick.AddListener(Buy);
			SetWasBought(Recipe.IsKnownRecipe());

			var multiplier = 1f;
			if (SkillSystem.TryGetSkillStatic<BetterRecipePrices>(out var skill))
			{
				multiplier = skill.GetMultipler();
			}

			CostText.text = Mathf.RoundToInt(Recipe.UnlockCost * multiplier).ToString();
		}

		private void SetWasBought(bool bought)
		{
			Button.gameObject.SetActive(!bought);
		}

		private void SetCanBuy(bool canBuy)
		{
			if (canBuy)
			{
				CurrencyIcon.color = new Color(1f, 1f, 1f, 1f);
			}
			else
			{
				// When the recipe can't be unlocked, the currency icon is dimmed to grey and made
				// mostly transparent.
				CurrencyIcon.color = new Color(0.7f, 0.7f, 0.7f, 0.36f);
			}
			Button.interactable = canBuy;
		}

		public void Update()
		{
			if (Button.gameObject.activeInHierarchy)
			{
				SetCanBuy(Recipe.CanBeUnlocked());
			}
		}

		public void Buy()
		{
			if (!PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.FirstRecipeBought))
			{
				LanleTix.Singleton<EventsManager>.Me.InvokeEvent("FirstRecipeBought");
			}

			// The cost is taken below, so the unlock itself does not charge it a second time.
			LanleTix.TemporalSingleton<RecipesManager>.Me.UnlockRecipe(Recipe, payCP: false);

			var multiplier = 1f;
			if (SkillSystem.TryGetSkillStatic<BetterRecipePrices>(out var skill))
			{
				multiplier = skill.GetMultipler();
			}

			// Example: UnlockCost 200 with a 0.75 multiplier adds -150 points.
			PlayerStats.Me.AddCookingPoints(Mathf.RoundToInt(-Recipe.UnlockCost * multiplier));
			SetWasBought(Recipe.IsKnownRecipe());
			OnBuy?.Invoke();
		}
	}
}
