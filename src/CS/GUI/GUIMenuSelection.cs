/*
 * Runs the pre-service menu window and chooses which of its prompts to show from the menu service
 * state. OpenWindow shows nothing if the menu is disabled, the contest prompt if a contest is
 * scheduled, the menu-creation prompt while the menu tutorial is unfinished, and otherwise the
 * recipe menu creation view. The button handlers move between these panels, and the events
 * TookPartInContest, TookPartInCustomMenu and MenuFinalizationDetails report each choice.
 * Finalizing collects the selected recipes, counts promoted products and raises the details event.
 * With no promoted products it applies the menu at once. Otherwise it shows a rating summary with
 * a blur fade and waits for AnimationEnded to apply the menu and close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using WI;

namespace CS.GUI
{
    public class GUIMenuSelection : GUIGenericWindow
    {
        /// <summary>
        /// The blur ramp runs from 30% of this value up to the full value: the default 5 goes from
        /// 1.5 to 5.
        /// </summary>
        [SerializeField] private float blurIntensity = 5f;

        [Header("GUIMenuSelection")]
        [Space(10)]
        [SerializeField] private GameObject participateInContestWindow;
        [SerializeField] private Button startContestButton;
        [SerializeField] private Button rejectContestButton;

        [Space(10)]
        [SerializeField] private GameObject menuSelectionWindow;
        [SerializeField] private Button finalizeMenuSelectionButton;

        [Space(10)]
        [SerializeField] private GameObject participateInMenuCreationWindow;
        [SerializeField] private Button startBuildingMenuButton;
        [SerializeField] private Button rejectBuildingMenuButton;

        [Space(10)]
        [SerializeField] private GameObject menuRatingSummaryWindow;

        [Header("Animation")]
        [Space(10)]
        [SerializeField] private List<AnimationColorVariantion> animationColorVariations;
        [Tooltip("Elements order -> Bar/BarGlow/BarGlow2/BarGlowDark")]
        [SerializeField] private List<Image> animationImages;
        [Space(5)]
        [SerializeField] private float fadeinDuration;

        private RecipeMenu.GUIRecipeMenuCreationView guiRecipeMenuCreationView;

        [Space(10)]
        [Header("Debug")]
        [SerializeField] private bool useDebug;
        [SerializeField] private List<int> debugRecipes = new List<int>();
        /// <summary>
        /// -1 means no rejected contest. It is reset on OpenWindow and on accepting a contest, and
        /// set to the contest's ID on rejection.
        /// </summary>
        [HideInInspector]
        public int lastRejectedContestID = -1;
        /// <summary>
        /// null means undecided. Start fills it from the contest day after one second, OpenWindow
        /// resets it to null, and the contest buttons set true or false.
        /// </summary>
        public bool? isAttendingContest = null;

        public event Action<string, bool> TookPartInContest;
        public event Action<MenuFinalizedDetails> MenuFinalizationDetails;
        public event Action<bool> TookPartInCustomMenu;

        [Serializable]
        private struct AnimationColorVariantion
        {
            public Sprite BarSprite;
            public Sprite GlowSprite;
            public Sprite Glow2Sprite;
            public Sprite GlowDarkSprite;
        }

        /// <summary>
        /// Looked up lazily among the children, including inactive ones, and cached in the public
        /// auto-property below.
        /// </summary>
        public ScreenUI.ScreenGUIRecipeInfoWrapper ScreenGUIRecipeInfoWrapper
        {
            get
            {
                if (screenGUIRecipeInfoWrapper == null)
                {
                    screenGUIRecipeInfoWrapper = GetComponentInChildren<ScreenUI.ScreenGUIRecipeInfoWrapper>(true);
                }
                return screenGUIRecipeInfoWrapper;
            }
            private set { screenGUIRecipeInfoWrapper = value; }
        }
        public ScreenUI.ScreenGUIRecipeInfoWrapper screenGUIRecipeInfoWrapper { get; private set; }

        /// <summary>
        /// Found lazily among the children, inactive ones included, so it resolves before the view
        /// has ever been opened.
        /// </summary>
        public RecipeMenu.GUIRecipeMenuCreationView GUIRecipeMenuCreationView
        {
            get
            {
                if (guiRecipeMenuCreationView == null)
                {
                    guiRecipeMenuCreationView = GetComponentInChildren<RecipeMenu.GUIRecipeMenuCreationView>(true);
                }

                return guiRecipeMenuCreationView;
            }
        }

        /// <summary>
        /// Rejecting a contest clears contestToTrigger, which makes this false again.
        /// </summary>
        public bool IsContestScheduled => LanleTix.Singleton<EventsManager>.Me.contestToTrigger != null;

        protected override bool ShouldHideCursorForJoystick => true;

        public event Action ButtonClicked;

        /// <summary>
        /// Raises ButtonClicked; none of the five buttons wired in Awake call it.
        /// </summary>
        public void OnClick() => ButtonClicked?.Invoke();

        private void Awake()
        {
            // Each listener added here is removed in OnDestroy.
            startContestButton.onClick.AddListener(OnStartContestButtonClick);
            rejectContestButton.onClick.AddListener(OnRejectContestButtonClick);
            finalizeMenuSelectionButton.onClick.AddListener(OnFinalizeMenuSelectionButton);
            startBuildingMenuButton.onClick.AddListener(OnStartBuildingMenuButton);
            rejectBuildingMenuButton.onClick.AddListener(OnRejectBuildingMenuButton);
        }

        protected override void OnDestroy()
        {
            startContestButton.onClick.RemoveListener(OnStartContestButtonClick);
            rejectContestButton.onClick.RemoveListener(OnRejectContestButtonClick);
            finalizeMenuSelectionButton.onClick.RemoveListener(OnFinalizeMenuSelectionButton);
            startBuildingMenuButton.onClick.RemoveListener(OnStartBuildingMenuButton);
            rejectBuildingMenuButton.onClick.RemoveListener(OnRejectBuildingMenuButton);
            // base.OnDestroy runs after this class's own listeners are removed.
            base.OnDestroy();
        }

        private void Start()
        {
            // Every sub-panel starts hidden.
            CloseWindow();

            // The contest-day value is read one second after Start rather than immediately.
            Game.Coroutines.StartWaitForSeconds(() =>
            {
                isAttendingContest = LanleTix.Singleton<EventsManager>.Me.ContestDay;
            }, 1f);
        }

        public override void OpenWindow()
        {
            base.OpenWindow();
            isAttendingContest = null;
            lastRejectedContestID = -1;

            //force deselection to apply selection after all UI is present
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

            ClassicGameService classicGameService;
            
            if (Game.Services.TryGetService(out classicGameService))
            {
                // Picking is reported as not finished every time the window opens, before any
                // state check.
                classicGameService.MenuService.MenuItemsManager.TriggerPickingMenuFinished(false);

                // With the menu disabled the method returns without opening any sub-panel.
                if(!classicGameService.MenuService.IsMenuEnabled)
                    return;

                // A scheduled contest takes precedence over the unfinished-tutorial prompt.
                if (IsContestScheduled)
                {
                    OpenContestParticipationWindow();
                    return;
                }

                if (!classicGameService.MenuService.IsTutorialFinished)
                {
                    OpenMenuParticipationPrompt();
                    return;
                }
            }

            // Also reached when no ClassicGameService is found.
            OpenMenuSelectionWindow();
        }

        public override void CloseWindow()
        {
            participateInMenuCreationWindow.SetActive(false);
            participateInContestWindow.SetActive(false);
            menuSelectionWindow.SetActive(false);
            menuRatingSummaryWindow.SetActive(false);

            base.CloseWindow();
        }

        private void OpenMenuParticipationPrompt()
        {
            // Activates one sub-panel and deactivates the other three;
            // OpenContestParticipationWindow follows the same pattern.
            participateInMenuCreationWindow.SetActive(true);
            participateInContestWindow.SetActive(false);
            menuSelectionWindow.SetActive(false);
            menuRatingSummaryWindow.SetActive(false);
        }

        private void OpenContestParticipationWindow()
        {
            participateInMenuCreationWindow.SetActive(false);
            participateInContestWindow.SetActive(true);
            menuSelectionWindow.SetActive(false);
            menuRatingSummaryWindow.SetActive(false);
        }

        /// <summary>
        /// Leaves menuSelectionWindow's active state untouched and opens the creation view instead.
        /// </summary>
        private void OpenMenuSelectionWindow()
        {
            participateInMenuCreationWindow.SetActive(false);
            participateInContestWindow.SetActive(false);
            menuRatingSummaryWindow.SetActive(false);

            GUIRecipeMenuCreationView.OpenWindow();
        }

        private void OnStartBuildingMenuButton()
        {
            participateInMenuCreationWindow.SetActive(false);
            TookPartInCustomMenu?.Invoke(true);
            ClassicGameService classicGameService;
            if (Game.Services.TryGetService(out classicGameService))
                classicGameService.MenuService.wasAlreadyIntroduced = true;

            OpenMenuSelectionWindow();
        }

        private void OnRejectBuildingMenuButton()
        {
            ClassicGameService classicGameService;
            if (Game.Services.TryGetService(out classicGameService))
            {
                // Rejecting turns the menu off, reports picking as finished, and clears and skips
                // the tutorial controller if one exists. Without the service the window only
                // closes.
                classicGameService.MenuService.ChangeMenuState(false);
                classicGameService.MenuService.MenuItemsManager.TriggerPickingMenuFinished(true);
                classicGameService.MenuService.wasAlreadyIntroduced = true;
                TookPartInCustomMenu?.Invoke(false);
                LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.SetCurrentPhaseInstance(null);
                LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.SkipTutorial();
            }               
            CloseWindow();
        }

        private void OnStartContestButtonClick()
        {
            isAttendingContest = true;
            lastRejectedContestID = -1;

            ClassicGameService classicGameService;
            // Before the menu has been introduced, accepting only closes the window: picking is
            // not reported finished and TookPartInContest is not raised.
            if (Game.Services.TryGetService(out classicGameService) &&!classicGameService.MenuService.wasAlreadyIntroduced)
            {
                CloseWindow();
                return;
            }

            // The null-conditionals tolerate a missing service or MenuItemsManager here.
            Game.Services.GetService<ClassicGameService>()?.MenuService.MenuItemsManager?.TriggerPickingMenuFinished(true);

            string displayName = LanleTix.Singleton<EventsManager>.Me.contestToTrigger.GetLocId();
            TookPartInContest?.Invoke(displayName, true);

            CloseWindow();
        }

        private void OnRejectContestButtonClick()
        {
            Game.Services.GetService<ClassicGameService>()?.MenuService.MenuItemsManager?.TriggerPickingMenuFinished(false);
            
            // The ID and display name are read before contestToTrigger is cleared below; reading
            // them after the clear would dereference null.
            lastRejectedContestID = LanleTix.Singleton<EventsManager>.Me.contestToTrigger.ID;

            string displayName = LanleTix.Singleton<EventsManager>.Me.contestToTrigger.GetLocId();
            TookPartInContest?.Invoke(displayName, false);

            LanleTix.Singleton<EventsManager>.Me.contestToTrigger = null;
            isAttendingContest = false;

            ClassicGameService classicGameService;
            // A player who has not been introduced to the menu gets the participation prompt;
            // everyone else goes to selection.
            if (Game.Services.TryGetService(out classicGameService) && !classicGameService.MenuService.wasAlreadyIntroduced)
            {
                OpenMenuParticipationPrompt();
                return;
            }
            
            OpenMenuSelectionWindow();
        }

        private void OnFinalizeMenuSelectionButton()
        {
            ClassicGameService classicGameService;
            if (Game.Services.TryGetService(out classicGameService))
            {
                // Finalizing always marks the menu tutorial finished when the service exists.
                classicGameService.MenuService.IsTutorialFinished = true;
            }
            LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.SetCurrentPhaseInstance(null);
            LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.SkipTutorial();
            List<int> finalRecipesIDs = new List<int>();
            foreach (var recipe in GUIRecipeMenuCreationView.SelectedRecipesPanel.CurrentlySelectedRecipes)
            {
                finalRecipesIDs.Add(recipe.RecipeID);
            }

            // Counts the promoted-product groups flagged as promoted.
            int promotedProductsIncludedInMenu = GUIRecipeMenuCreationView.PromotedProductsInfoGroups.Count(x => x.IsPromoted);

            // Only recipe buttons available for the menu are counted as ways to include a promoted
            // product.
            var recipeSelectionButtons = GUIRecipeMenuCreationView.AvailableRecipesPanel.SpawnedRecipes
                .Where(x => x.IsAvailableForMenu);

            int promotedProductsAvailableToBeIncluded = CalculatePromotedProductsAvailableToBeIncluded(recipeSelectionButtons);

            PrepareAnalyticsData(finalRecipesIDs, promotedProductsIncludedInMenu, promotedProductsAvailableToBeIncluded);
            // A count of 0 passes -1, which SwapAnimationSprites ignores; a count of 2 selects
            // variation 1.
            SwapAnimationSprites(promotedProductsIncludedInMenu - 1);

            string desiredSummaryText = null;
            
            // Null comes back for a count of 0, and also for counts above 3 after logging an
            // error. In both cases the menu is applied immediately and the window closes.
            desiredSummaryText = GetDesiredSummaryText(promotedProductsIncludedInMenu, desiredSummaryText);

            if(string.IsNullOrEmpty(desiredSummaryText))
            {
                FinalizePickingMenu();

                CloseWindow();
                return;
            }
            
            // From here the summary stays open with the blur ramp running, and finalization waits
            // for AnimationEnded.
            StartCoroutine(HandleBlurFade());

            menuRatingSummaryWindow.SetActive(true);
            // The localized text goes into the first AutoLocalizedTextMeshProUGUI found under the
            // summary window.
            menuRatingSummaryWindow.GetComponentInChildren<AutoLocalizedTextMeshProUGUI>().text = desiredSummaryText;
        }

        /// <summary>
        /// Counts each promoted product once if at least one available recipe's template needs it.
        /// Example: with promoted products A and B, and recipes needing {A, C} and {C}, only A is
        /// found, giving 1.
        /// </summary>
        private int CalculatePromotedProductsAvailableToBeIncluded(IEnumerable<RecipeMenu.RecipeMenuSelectionButton> availableRecipes)
        {
            int promotedProductsAvailableToBeIncluded = 0;
            foreach (var promotedProduct in GUIRecipeMenuCreationView.PromotedProductsInfoGroups)
            {
                bool recipeWithProductFound = false;

                foreach (var recipe in availableRecipes)
                {
                    if (LanleTix.TemporalSingleton<RecipesManager>.Me
                    .GetRecipeTemplate(recipe.Recipe.ID)
                    .GetRecipeNeededProducts()
                    .Contains(promotedProduct.ProductID))
                    {
                        recipeWithProductFound = true;
                        // Stops at the first matching recipe so a product is not counted twice.
                        break;
                    }
                }
                
                if (recipeWithProductFound)
                {
                    promotedProductsAvailableToBeIncluded++;
                }
            }

            return promotedProductsAvailableToBeIncluded;
        }

        private string GetDesiredSummaryText(int promotedProductsIncludedInMenu, string desiredText)
        {
            // desiredText is returned unchanged for 0 and for unexpected counts.
            switch (promotedProductsIncludedInMenu)
            {
                case 1:
                    desiredText = Localization.Get("ui_customMenu_oneProductMet");
                    break;
                case 2:
                    desiredText = Localization.Get("ui_customMenu_twoProductMet");
                    break;
                case 3:
                    desiredText = Localization.Get("ui_customMenu_threeProductMet");
                    break;
                case 0:
                    break;
                default:
                    Debug.LogError("Invalid amount of promoted products");
                    break;
            }

            return desiredText;
        }

        private void SwapAnimationSprites(int desiredIndex)
        {
            // -1 means no promoted products, so the sprites keep their current values.
            if (desiredIndex == -1)
                return;

            animationImages[0].sprite = animationColorVariations[desiredIndex].BarSprite;
            animationImages[1].sprite = animationColorVariations[desiredIndex].GlowSprite;
            animationImages[2].sprite = animationColorVariations[desiredIndex].Glow2Sprite;
            animationImages[3].sprite = animationColorVariations[desiredIndex].GlowDarkSprite;
        }

        /// <summary>
        /// Combines player stats with the recipe IDs and promoted counts, then raises
        /// MenuFinalizationDetails.
        /// </summary>
        private void PrepareAnalyticsData(List<int> selectedRecipesIDs, int promotedProductsIncludedInMenu, int promotedProductsAvailableToBeIncluded)
        {
            MenuFinalizedDetails finalizationDetails;
            finalizationDetails.fameLevel = PlayerStats.Me.fameLevel;
            finalizationDetails.selectedRecipes = selectedRecipesIDs;
            finalizationDetails.cookingPoints = PlayerStats.Me.cookingPoints;
            finalizationDetails.promotedProducts = promotedProductsIncludedInMenu;
            finalizationDetails.productsEligibleToBePromoted = promotedProductsAvailableToBeIncluded;
            finalizationDetails.day = PlayerStats.Me.DayNum;
            MenuFinalizationDetails?.Invoke(finalizationDetails);
        }

        private IEnumerator HandleBlurFade()
        {
            Image img = menuRatingSummaryWindow.GetComponent<Image>();
            
            // Each frame advances t by the frame time. With blurIntensity 5 and a duration of 1, t
            // = 0.5 gives a radius of 3.25.
            for (float t = 0; t < fadeinDuration; t += Time.deltaTime)
            {
                float progress = t / fadeinDuration;
                img.material.SetFloat("_Radius", Mathf.Lerp(blurIntensity * 0.3f, blurIntensity, progress));

                yield return null;
            }

            // The loop exits before progress reaches 1, so the full radius is set explicitly at
            // the end.
            img.material.SetFloat("_Radius", blurIntensity);
        }

        /// <summary>
        /// Finalizes the menu and closes, the second half of the summary path started in
        /// OnFinalizeMenuSelectionButton.
        /// </summary>
        public void AnimationEnded()
        {
            FinalizePickingMenu();
            CloseWindow();
        }

        private void FinalizePickingMenu()
        {
            ClassicGameService classicGameService;
            // Without the service or its MenuService, only an error is logged and nothing is
            // applied.
            if (!Game.Services.TryGetService(out classicGameService) ||
                classicGameService.MenuService == null)
            {
                Debug.LogError("Couldnt get service menuService");
                return;
            }
            if (useDebug)
                classicGameService.MenuService.MenuItemsManager.SetMenu(debugRecipes, false);
            else
            {
                // The menu is flagged as a contest menu when EventsManager exists and a contest is
                // still scheduled.
                bool isContest = LanleTix.Singleton<EventsManager>.Me != null && LanleTix.Singleton<EventsManager>.Me.contestToTrigger != null;
                classicGameService.MenuService.MenuItemsManager.SetMenu(GUIRecipeMenuCreationView.GetSelectedMenu(), isContest);
            }

            // Picking is reported finished only after the menu has been set.
            classicGameService.MenuService.MenuItemsManager.TriggerPickingMenuFinished(true);
        }
    } 
}
