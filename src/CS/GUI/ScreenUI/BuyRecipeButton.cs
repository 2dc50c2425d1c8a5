/*
 * Drives one recipe card's buy and upgrade controls. Init stores the recipe, wires the buy,
 * yellow-variant and upgrade buttons, then calls SetActiveButton, which hides every state object
 * and switches on the grey, red, green or yellow objects that match fame, points and tutorial
 * permission. The shown price is the unlock cost of the recipe, or of its upgrade once the recipe
 * is known, scaled by the BetterRecipePrices skill when it is present. Buy and Upgrade go through
 * RecipesManager and then raise OnBuy or OnUpgrade with the recipe ID, and a parent's
 * CanBuyInTutorial flag can block both. SetActiveButton does nothing until Init has run.
 */
using WI;
namespace CS.GUI.ScreenUI
{
	using System;
	using System.Collections.Generic;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class BuyRecipeButton : MonoBehaviour, IHighlightable
	{
		[ReadOnly]
		public Recipe recipe;
		/// <summary>
		/// Template of the recipe this one upgrades into; filled only when the recipe is
		/// upgradable, otherwise null, and read by SetActiveButton's known-recipe branch.
		/// </summary>
		[ReadOnly]
		public Recipe upgradedRecipe;
		public Button upgradeButton;
		public Button buyButton;
		public Button[] showUpgradeButtons;
		public GameObject upgradeGrey;
		public GameObject upgradeRed;
		public GameObject upgradeGreen;
		public GameObject buyGrey;
		public GameObject buyRed;
		public GameObject buyGreen;
		/// <summary>
		/// The six state objects, built in Init so SetActiveButton,
		/// HandleInteractabilityDuringTutorial and DisableBuyUpgradeButtons can hide them all
		/// before choosing one; null until Init runs.
		/// </summary>
		List<GameObject> allButtons;
		public TextMeshProUGUI costValue;
		public TextMeshProUGUI fameValue;
		public TextMeshProUGUI workloadValue;
		public Color greenTextColor;
		public Color redTextColor;
		public Color greyTextColor;
		public GameObject tutorialHighlight;
		/// <summary>
		/// yellowBuyable is checked for null before each use, so a prefab without it falls back to
		/// the plain buy objects.
		/// </summary>
		[SerializeField]
		private GameObject yellowNonbuyable;
		[SerializeField]
		private GameObject yellowBuyable;
		[SerializeField]
		private GameObject yellowBuyableCantAfford;
		[SerializeField]
		private GameObject yellowBuyableBuyIcon;
		[SerializeField]
		private GameObject fameInfoForYellowBuyable;

		private ScreenGUIRecipeButton parent;
		/// <summary>
		/// Keeps SetActiveButton from running before Init has built allButtons and set recipe.
		/// </summary>
		private bool initialized;
		public event Action<int> OnBuy;
		public event Action<int> OnUpgrade;
		public event Action OnSwitchView;

        /// <summary>
        /// False when no PizzaTutorialController instance exists.
        /// </summary>
        private bool TutorialActive => LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.Active ?? false;
        
		/// <summary>
		/// Listener lists are cleared before Buy or Upgrade is added, so a second Init leaves one
		/// listener per button, not two.
		/// </summary>
		public void Init(Recipe r, ScreenGUIRecipeButton parent, Action<int> buyAction, Action<int> upgradeAction)
		{
			allButtons = new List<GameObject>() { upgradeGrey, upgradeRed, upgradeGreen, buyGrey, buyRed, buyGreen };
			this.parent = parent;
			this.recipe = r;
			// Assignment replaces any handlers attached earlier instead of adding to them.
			OnBuy = buyAction;

			buyButton.onClick.RemoveAllListeners();
			buyButton.onClick.AddListener(Buy);

			if (yellowBuyable != null)
			{
				yellowBuyable?.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
				yellowBuyable?.GetComponentInChildren<Button>().onClick.AddListener(Buy);
			}

			// Must run before SetActiveButton, whose known-recipe branch reads upgradedRecipe.
			if (this.recipe.IsUpgradable())
			{
				InitUpgradeButton(upgradeAction);
			}
			else
			{
				upgradedRecipe = null;
			}

			if (workloadValue != null)
			{
				workloadValue.gameObject.SetActive(true);
			}

			initialized = true;

			SetActiveButton();
		}

		public void SetActiveButton()
		{
			if (!initialized)
			{
				return;
			}

			// Reset to the default layout first: cost shown, fame and every variant hidden. The
			// branches below then switch on only what the current state needs.
			costValue.gameObject.SetActive(true);
			fameValue.gameObject.SetActive(false);

			if (yellowBuyable != null)
			{
				yellowBuyable.SetActive(false);
				yellowNonbuyable.SetActive(false);
			}

			if (workloadValue != null)
			{
				workloadValue.text = this.recipe.WorkloadIntensity.ToString();
			}

			foreach (var b in allButtons)
			{
				b.SetActive(false);
			}

			if (this.recipe.IsKnownRecipe())
			{
				// A known recipe with nothing to upgrade to has no price; only the yellow
				// non-buyable marker shows.
				if (!recipe.IsUpgradable())
				{
					costValue.gameObject.SetActive(false);

					if (yellowNonbuyable != null)
					{
						yellowNonbuyable.SetActive(true);
					}
				}
				else
				{
					var multiplier = 1f;
					if (SkillSystem.TryGetSkillStatic<BetterRecipePrices>(out var skill))
					{
						multiplier = skill.GetMultipler();
					}

					// Example: UnlockCost 125 with a 0.9 multiplier gives 112.5, which
					// Mathf.RoundToInt rounds to the even 112.
					costValue.text = Mathf.RoundToInt(upgradedRecipe.UnlockCost * multiplier).ToString();

					// Checks run in priority order: missing fame beats missing points, which beats
					// the tutorial lock, and only a card passing all three turns green. A fame
					// shortfall also shows the required fame.
					if (!upgradedRecipe.HasEnoughFame())
					{
						upgradeGrey.SetActive(true);
						costValue.color = greyTextColor;
						fameValue.gameObject.SetActive(true);
						fameValue.text = upgradedRecipe.UnlockFame.ToString();
					}
					else if (!upgradedRecipe.CanAfford())
					{
						upgradeRed.SetActive(true);
						costValue.color = redTextColor;
					}
					else if (this.parent == null || this.parent.CanBuyInTutorial)
					{
						// Green needs either no parent or a parent that allows buying now;
						// otherwise the card falls through to grey below.
						upgradeGreen.SetActive(true);
						costValue.color = greenTextColor;
					}
					else
					{
						upgradeGrey.SetActive(true);
						costValue.color = greyTextColor;
					}
				}
			}
			else
			{
				// Unknown recipe: the same fame, points and tutorial checks, but on the buy
				// objects and with the recipe's own cost.
				var multiplier1 = 1f;
				if (SkillSystem.TryGetSkillStatic<BetterRecipePrices>(out var skill1))
				{
					multiplier1 = skill1.GetMultipler();
				}

				costValue.text = Mathf.RoundToInt(recipe.UnlockCost * multiplier1).ToString();

				if (!recipe.HasEnoughFame())
				{
					buyGrey.SetActive(true);
					costValue.color = greyTextColor;
					fameValue.gameObject.SetActive(true);
					fameValue.text = recipe.UnlockFame.ToString();
				}
				else if (!recipe.CanAfford())
				{
					buyRed.SetActive(true);

					// With the yellow variant present, a card short of points also shows it, with
					// the can't-afford overlay and fame info in place of the buy icon.
					if (yellowBuyable != null)
					{
						yellowBuyable.SetActive(true);
					}
					if (yellowBuyableCantAfford != null)
					{
						yellowBuyableCantAfford.SetActive(true);
						fameInfoForYellowBuyable.SetActive(true);
						fameValue.gameObject.SetActive(true);
						yellowBuyableBuyIcon.SetActive(false);
					}
					costValue.color = redTextColor;
				}
				else if (this.parent == null || this.parent.CanBuyInTutorial)
				{
					if (yellowBuyable != null)
					{
						// The yellow variant replaces the green object here and shows the buy
						// icon; without it the plain green object is used.
						buyGreen.SetActive(false);

						if (yellowBuyable != null)
						{
							yellowBuyable.SetActive(true);
						}
						if (yellowBuyableCantAfford != null)
						{
							yellowBuyableCantAfford.SetActive(false);
							fameInfoForYellowBuyable.SetActive(false);
							yellowBuyableBuyIcon.SetActive(true);
						}
					}
					else
					{
						buyGreen.SetActive(true);
					}

					costValue.color = greenTextColor;
				}
				else
				{
					buyGrey.SetActive(true);
					costValue.color = greyTextColor;
				}
			}

			// An UpgradeID of -1 skips this override. When the upgrade target is already known,
			// the card is forced to the non-buyable look, whatever the branches above chose, and
			// its tutorial highlight is removed.
			if (recipe.UpgradeID != -1)
			{
				var upgradedToRecipe = LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(recipe.UpgradeID);

				if (upgradedToRecipe.IsKnownRecipe() && yellowNonbuyable != null)
				{
					foreach (var b in allButtons)
					{
						b.SetActive(false);
					}

					yellowNonbuyable.SetActive(true);
					// The marker's parent is switched on too, so the marker shows even when that
					// container was hidden.
					yellowNonbuyable.transform.parent.gameObject.SetActive(true);
					costValue.gameObject.SetActive(false);

					Highlight(false);

					if (recipe.IsKnownRecipe() && upgradedToRecipe.IsKnownRecipe())
					{
						DisableBuyUpgradeButtons();
					}
				}
			}
		}

		/// <summary>
		/// Looks up the template for recipe.UpgradeID in RecipesManager and stores it in
		/// upgradedRecipe.
		/// </summary>
		public void GetUpgradedRecipe()
		{
			upgradedRecipe = LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(recipe.UpgradeID);
		}

		public void Buy()
		{
			// Only a parent that forbids buying blocks the purchase; a card with no parent always
			// proceeds.
			if (this.parent != null && !this.parent.CanBuyInTutorial)
			{
				return;
			}

			// Fires only outside the tutorial and Sandbox, and only while the FirstRecipeBought
			// milestone is still unchecked.
			if (!TutorialActive && !PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.FirstRecipeBought) && !LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				LanleTix.Singleton<EventsManager>.Me.InvokeEvent("FirstRecipeBought");
			}

			// payCP: true makes the unlock charge the cost; subscribers then receive the recipe
			// ID.
			LanleTix.TemporalSingleton<RecipesManager>.Me.UnlockRecipe(recipe, payCP: true);
			OnBuy?.Invoke(recipe.ID);
		}

		public void Upgrade()
		{
			if (this.parent != null && !this.parent.CanBuyInTutorial)
			{
				return;
			}

			// During the tutorial the upgrade runs with notifyRecipe off.
			LanleTix.TemporalSingleton<RecipesManager>.Me.UpgradeRecipe(recipe, payCP: true, notifyRecipe: !TutorialActive);
			OnUpgrade?.Invoke(recipe.ID);
		}

		/// <summary>
		/// Replaces OnSwitchView and rewires every info button to ShowAction. With darkenImage the
		/// normal tint is 0.8 grey and the highlighted tint 0.7; without it they are white and 0.9.
		/// </summary>
		public void SetInfoButtonOnClick(Action action, bool darkenImage)
		{
			OnSwitchView = action;

			foreach (Button b in showUpgradeButtons)
			{
				b.onClick.RemoveAllListeners();
				b.onClick.AddListener(ShowAction);

				// ColorBlock is a struct, so it is edited as a copy and then assigned back.
				ColorBlock color = b.colors;
				color.normalColor = darkenImage ? new Color(0.8f, 0.8f, 0.8f) : Color.white;
				color.highlightedColor = darkenImage ? new Color(0.7f, 0.7f, 0.7f) : new Color(0.9f, 0.9f, 0.9f);
				b.colors = color;
			}
		}

		public void ShowAction()
		{
			OnSwitchView();
		}

		public void Highlight(bool on)
		{
			tutorialHighlight.SetActive(on);
		}

		/// <summary>
		/// true rebuilds the normal state; false hides cost, fame and every variant, leaving only
		/// the non-buyable marker.
		/// </summary>
		public void HandleInteractabilityDuringTutorial(bool enableInteractability)
		{
			if (enableInteractability)
			{
				SetActiveButton();
				return;
			}

			costValue.gameObject.SetActive(false);
			fameValue.gameObject.SetActive(false);

			if (yellowBuyable != null)
			{
				yellowBuyable.SetActive(false);
				yellowNonbuyable.SetActive(false);
			}

			foreach (var b in allButtons)
			{
				b.SetActive(false);
			}

			yellowNonbuyable.SetActive(true);
		}

		private void InitUpgradeButton(Action<int> upgradeAction)
		{
			GetUpgradedRecipe();

			OnUpgrade = upgradeAction;
			upgradeButton.onClick.RemoveAllListeners();
			upgradeButton.onClick.AddListener(Upgrade);
		}

		/// <summary>
		/// Hides the six state objects and the cost.
		/// </summary>
		private void DisableBuyUpgradeButtons()
		{
			foreach (var b in allButtons)
			{
				b.SetActive(false);
			}

			costValue.gameObject.SetActive(false);
		}
	}
}
