/*
 * A paused window that walks the player through the rewards of a prestige level: an unlocked
 * recipe, then ingredients to pick, then a perk. After the first scene load it listens to
 * Progress.Unlocking; on that event a coroutine waits until checkout is over and the phone is
 * closed, opens the window, gives the candidate lists to the panels and decides which steps apply.
 * NextButton drives every step: it shows the first pending step and clears its flag, or, with none
 * left, sends the picks back to Progress and closes. Outside button locks combine with the current
 * panel's RewardsSelected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Baking.GUI.PhoneUI;
using Configuration;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Pizza.GUI
{
	public class RewardSelectionWindow : GUIGenericWindow
	{
        [SerializeField]
        private Button nextButton;

		[SerializeField]
		private Button confirmButton;

		[Header("Recipe")]
		[SerializeField]
		private RecipeRewardPanel recipeRewardPanel;

		[Header("Ingredients")]
		[SerializeField]
		private IngredientsRewardPanel ingredientsRewardPanel;

		[Header("Perk")]
		[SerializeField]
		private PerkRewardPanel perkRewardPanel;

		/// <summary>
		/// Stored by the coroutine and handed to each panel's second SetData when its step is
		/// shown.
		/// </summary>
		private PrestigeLevelInfo levelInfo;

		/// <summary>
		/// Set by ShowRecipe, ShowIngredients and ShowPerks before the panel's SetData runs.
		/// </summary>
		private IRewardSelectionPanel currentPanel;

		/// <summary>
		/// Pending steps, always taken in the order recipe, ingredients, perks; NextButton clears
		/// each flag once it shows that step.
		/// </summary>
		private bool showRecipe;
        private bool showIngredients;
        private bool showPerks;
        /// <summary>
        /// Time scale saved in OpenWindow and restored in CloseWindow.
        /// </summary>
        private float TimescaleBackup;


        public event Action RecipesShown;
        public event Action IngredientsShown;
        public event Action PerksShown;

        public IRewardSelectionPanel CurrentPanel => currentPanel;

		public bool ConfirmButtonLocked { get; private set; }
		public bool NextButtonLocked { get; private set; }

		public void SetConfirmButtonLockedState(bool lockedState)
		{
			ConfirmButtonLocked = lockedState;
			if (confirmButton != null)
			{
				// Confirm needs both no lock and a complete selection on the current panel.
				confirmButton.interactable = !ConfirmButtonLocked && CurrentPanel.RewardsSelected;
			}
		}
		public void SetNextButtonLockedState(bool lockedState)
		{
			NextButtonLocked = lockedState;
			if(nextButton != null)
			{
				if(lockedState)
				{
					nextButton.interactable = false;
					return;
				}
			}

			if(nextButton != null && !lockedState)
			{
				// On the last step all flags are false, so the next button stays disabled even
				// after it is unlocked.
				bool active = (showRecipe || showIngredients || showPerks);
				nextButton.interactable = (currentPanel.RewardsSelected && active);
			}
		}

		private void Start()
        {
			// The Unlocking handler is attached only once a scene finishes loading, in
			// Me_OnLoadSceneComplete.
			Singleton<GameManager>.Me.OnLoadSceneComplete += Me_OnLoadSceneComplete;
			// Clears listeners added earlier at runtime, so each click calls NextButton only once.
			nextButton.onClick.RemoveAllListeners();

            nextButton.onClick.AddListener(NextButton);
            confirmButton.onClick.RemoveAllListeners();

            // Confirm also goes through NextButton, which on the last step takes the
            // apply-and-close branch.
            confirmButton.onClick.AddListener(NextButton);
            // The window starts hidden until a level unlock opens it.
            gameObject.SetActive(false);

            // The perk panel reads the window's lock states through these delegates each time it
            // refreshes its buttons.
            perkRewardPanel.ConfirmButtonLockedCheck = () => { return ConfirmButtonLocked; };
            perkRewardPanel.NextButtonLockedCheck = () => { return NextButtonLocked; };

            Game.KitchenServices?.ObjectContainer?.RegisterObject<RewardSelectionWindow>(this);
		}

		protected override void OnDestroy()
		{
			if(Game.Services.TryGetService(out PizzaService pizzaService) && pizzaService.Progress != null)
			{
				pizzaService.Progress.Unlocking -= this.Progress_Unlocking;
			}

            Game.KitchenServices?.ObjectContainer?.UnRegisterObject<RewardSelectionWindow>(this);
            base.OnDestroy();
        }

		private void Update()
		{
            // The joystick accept button advances only when the current panel's selection is
            // complete.
            if (Game.Input.JoystickControl && currentPanel.RewardsSelected && Game.Input.UIAccept2.GetButtonDown(true, "inputAction_Accept"))
			{
				NextButton();
			}
        }

		private void Me_OnLoadSceneComplete()
		{
            // One-shot: it unsubscribes itself, so later scene loads do not attach Unlocking
            // again.
            Singleton<GameManager>.Me.OnLoadSceneComplete -= Me_OnLoadSceneComplete;
            if (Game.Services.TryGetService(out PizzaService pizzaService) && pizzaService.Progress != null)
			{
				pizzaService.Progress.Unlocking += this.Progress_Unlocking;
			}
		}

        public override void OpenWindow()
        {
            base.OpenWindow();
            TimescaleBackup = Time.timeScale;
            // Pauses the game while rewards are chosen.
            Time.timeScale = 0f;
        }

        public override void CloseWindow()
        {
            Time.timeScale = TimescaleBackup;
            base.CloseWindow();
        }

        private void Progress_Unlocking(PrestigeLevelInfo levelInfo, List<int> ingredientsToPickFrom, List<int> perksToPickFrom)
		{
			if(Game.Services.TryGetService(out PizzaService pizzaService) && pizzaService.RecipesManager != null)
			{
                // Runs on the shared coroutine runner because Start deactivates this GameObject,
                // and Unity cannot start a coroutine on an inactive object.
                Game.Coroutines.StartCoroutine(DelayProgressing(pizzaService, levelInfo, ingredientsToPickFrom, perksToPickFrom));
            }
        }

        private IEnumerator DelayProgressing(PizzaService service, PrestigeLevelInfo levelInfo, List<int> ingredientsToPickFrom, List<int> perksToPickFrom)
        {
            yield return Game.Coroutines.StartCoroutine( AwaitCheckoutProcessFinished());
            OpenWindow();
            this.levelInfo = levelInfo;
            // Candidates go in before any step is shown, since each panel's second SetData reads
            // them.
            ingredientsRewardPanel.SetData(ingredientsToPickFrom);
            perkRewardPanel.SetData(perksToPickFrom);
            showRecipe = false;
            showIngredients = false;
            showPerks = false;
            // Example: RecipeIdToUnlock 2 for a recipe not yet known adds the recipe step; -1 or
            // an already known recipe skips it.
            if (levelInfo.RecipeIdToUnlock >= 0 && service.RecipesManager != null && !service.RecipesManager.IsKnown(levelInfo.RecipeTypeToUnlock, levelInfo.RecipeIdToUnlock))
            {
                showRecipe = true;
            }
            // Both a positive count and at least one candidate are needed, so an empty pool skips
            // the step.
            if (levelInfo.IngredientsToUnlock > 0 && ingredientsToPickFrom.Count > 0)
            {
                showIngredients = true;
            }
            if (levelInfo.PerkToUnlock && perksToPickFrom.Count > 0)
            {
                showPerks = true;
            }
            // Shows the first pending step; when none apply, this call applies the empty picks and
            // closes straight away.
            NextButton();
        }

        private IEnumerator AwaitCheckoutProcessFinished()
        {
            PizzaCheckoutWindow pizzaCheckoutWindow = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaCheckoutWindow>();
            yield return new WaitUntil(() =>
            {
                // Waits for both checkout to be over and the phone to be closed.
                return !pizzaCheckoutWindow.IsInCheckoutProcess && !PhoneController.Me.Active;
            });
        }

        private void ShowRecipe()
		{
			recipeRewardPanel.gameObject.SetActive(true);
			ingredientsRewardPanel.gameObject.SetActive(false);
			perkRewardPanel.gameObject.SetActive(false);
			currentPanel = recipeRewardPanel;
			recipeRewardPanel.SetData(levelInfo);
            RecipesShown?.Invoke();
		}

		private void ShowIngredients()
		{
			recipeRewardPanel.gameObject.SetActive(false);
			ingredientsRewardPanel.gameObject.SetActive(true);
			perkRewardPanel.gameObject.SetActive(false);
			currentPanel = ingredientsRewardPanel;
			ingredientsRewardPanel.SetData(levelInfo);
            IngredientsShown?.Invoke();
        }

		private void ShowPerks()
		{
			recipeRewardPanel.gameObject.SetActive(false);
			ingredientsRewardPanel.gameObject.SetActive(false);
			perkRewardPanel.gameObject.SetActive(true);
			currentPanel = perkRewardPanel;
			perkRewardPanel.SetData(levelInfo);
            PerksShown?.Invoke();
        }

		private void NextButton()
		{
			bool active;
			// Each call shows one step and clears its flag, so the next call moves on to the
			// following step.
			if (showRecipe)
			{
				ShowRecipe();
				showRecipe = false;
			}
			else if (showIngredients)
			{
				ShowIngredients();
				showIngredients = false;
			}
			else if (showPerks)
			{
				ShowPerks();
				showPerks = false;
			}
			else
			{
                if (Game.Services.TryGetService(out PizzaService pizzaService) && pizzaService.Progress != null)
				{
                    // The picks are reported even for skipped steps: an empty list and perk id 0.
                    pizzaService.Progress.PickIngredientsToUnlock(ingredientsRewardPanel.PickedIngredients);
                    pizzaService.Progress.PickPerkToUnlock(perkRewardPanel.PickedPerkID);
                }
				CloseWindow();
			}

			// True when another step is still pending. Example with recipe and perks: after the
			// recipe shows, showPerks is still true, so next is visible; after the perks show, all
			// flags are false, so confirm appears and its click closes the window.
			active = (showRecipe || showIngredients || showPerks);
			nextButton.gameObject.SetActive(active);
			// Also respects NextButtonLocked, and stays off while the current panel's selection is
			// incomplete.
			nextButton.interactable = (currentPanel != null && currentPanel.RewardsSelected && active && !NextButtonLocked);
			confirmButton.gameObject.SetActive(!active);
        }
	}
}
