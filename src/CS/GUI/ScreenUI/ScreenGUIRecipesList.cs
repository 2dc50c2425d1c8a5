/*
 * Shows a scrollable grid of recipe buttons for one of three views (owned, locked, or the current
 * custom menu), narrowed by package filters and a space-separated text search. ShowRecipes fetches
 * and sorts the view's recipes and drops those that fail the filters. A coroutine then binds
 * pooled buttons to the remaining recipes a few per frame, while the filter buttons are locked and
 * a loading wheel shows. Buttons are reused from spawned, and visible tracks those the last load
 * turned on, so typing can hide and reveal them without a reload. Tutorial methods set
 * clickability, buyability and highlights at once, and again after each load through OnShow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI.ScreenUI
{
    public class ScreenGUIRecipesList : MonoBehaviour
    {
        [SerializeField] private ScreenGUIRecipeButton buttonTemplate = null;
        [SerializeField] private Transform buttonGrid = null;
        [SerializeField] private GameObject tutorialTrigger = null;
        [SerializeField] private Button showOwnedRecipesButton = null;
        [SerializeField] private Button showUnownedRecipesButton = null;
        [SerializeField] private Button showCustomMenuRecipesButton = null;
        [SerializeField] private SelectedDeselectedSpriteSwitcher ownedButtonSwitcher = null;
        [SerializeField] private SelectedDeselectedSpriteSwitcher notOwnedButtonSwitcher = null;
        [SerializeField] private SelectedDeselectedSpriteSwitcher customMenuButtonSwitcher = null;
        public ScreenGUIRecipes parent;
        [SerializeField] private Scrollbar scroll = null;
        [SerializeField] private GameObject searchAndFilterPanel = null;
        [SerializeField] private GameObject loadingWheel = null;
        [SerializeField] private TMP_InputField inputField = null;
        [SerializeField] private Button clearTextButton = null;
        [SerializeField] private float scrollMultiplier = 1f;
        [SerializeField] private List<GUIGameModeSelectable> filters = new List<GUIGameModeSelectable>();

        private RecipesViewTypes currentRecipesView = RecipesViewTypes.OwnedRecipes;
        /// <summary>
        /// Pool of buttons under the grid, reused across views; it only grows, as PrepareButton
        /// adds each new clone.
        /// </summary>
        private List<ScreenGUIRecipeButton> spawned = new List<ScreenGUIRecipeButton>();
        /// <summary>
        /// Buttons turned on by the last load; search typing toggles their active state but leaves
        /// them in this list.
        /// </summary>
        private List<ScreenGUIRecipeButton> visible = new List<ScreenGUIRecipeButton>();
        private string currentSearchValue = string.Empty;

        private GUISteamGamepadInputHandler gamepadInputHandler = null;

        /// <summary>
        /// Maps each filter's package to its selected flag; when no flag is true, the package
        /// filter lets every recipe through.
        /// </summary>
        private Dictionary<Recipes.RecipePackage, bool> AppliedFilters { get; } = new Dictionary<Recipes.RecipePackage, bool>();

        public RecipesViewTypes CurrentRecipesView { get => currentRecipesView; }

        /// <summary>
        /// Created and initialized on first access, so any member touching it, including OnDisable
        /// and OnDestroy, can create it.
        /// </summary>
        private GUISteamGamepadInputHandler GamepadInputHandler
        {
            get
            {
                if (gamepadInputHandler == null)
                {
                    gamepadInputHandler = new GUISteamGamepadInputHandler();
                    gamepadInputHandler.Init();
                }
                return gamepadInputHandler;
            }
        }

        /// <summary>
        /// Multicast callback run when a load finishes; tutorial methods add handlers so their
        /// settings reapply to the rebound buttons, and handlers pile up until something sets it to
        /// null.
        /// </summary>
        public Action OnShow;

        private Coroutine showRoutine = null;
        /// <summary>
        /// While true, ShowRecipes returns at once, so a request made during a load is dropped
        /// rather than queued.
        /// </summary>
        private bool loadingRecipes = false;

        public enum RecipesViewTypes
        {
            None,
            OwnedRecipes,
            UnownedRecipes,
            CustomMenuRecipes
        }

        private void Awake()
        {
            // Includes inactive children, so buttons placed in the grid ahead of time join the
            // pool.
            spawned = buttonGrid.GetComponentsInChildren<ScreenGUIRecipeButton>(true).ToList();
        }

        private void OnEnable()
        {
            // Text from the gamepad window is written into the input field, whose value-changed
            // event then runs the search.
            GamepadInputHandler.WindowClosed += OnGamepadInputReceived;

            bool showCustomMenu = Game.CurrentClassicGameService.MenuService.IsMenuEnabled
                                  && Game.CurrentClassicGameService.MenuService.IsMenuSelectionUnlocked;
            showCustomMenuRecipesButton.gameObject.SetActive(showCustomMenu);

            // With the custom menu button hidden, a custom menu view falls back to owned; the
            // unowned view is kept.
            if (!showCustomMenu && currentRecipesView != RecipesViewTypes.UnownedRecipes)
            {
                currentRecipesView = RecipesViewTypes.OwnedRecipes;
            }
        }

        private void OnDisable()
        {
            GamepadInputHandler.WindowClosed -= OnGamepadInputReceived;
        }

        private void Start()
        {
            InitializeButtons();
            InitializeFilters();
            InitializeSearchBar();
        }

        private void InitializeButtons()
        {
            showOwnedRecipesButton.onClick.AddListener(() =>
            {
                currentRecipesView = RecipesViewTypes.OwnedRecipes;
                ShowRecipes();
            });

            showUnownedRecipesButton.onClick.AddListener(() =>
            {
                currentRecipesView = RecipesViewTypes.UnownedRecipes;
                ShowRecipes();
            });

            showCustomMenuRecipesButton.onClick.AddListener(() =>
            {
                currentRecipesView = RecipesViewTypes.CustomMenuRecipes;
                // Every pooled button is hidden before the load, so none from the previous view
                // stays on screen.
                DisableChangeableRecipes();
                ShowRecipes();
            });
        }

        private void InitializeFilters()
        {
            foreach (var filter in filters)
            {
                // Dictionary.Add throws if two filters share a RecipeType.
                AppliedFilters.Add(filter.RecipeType, false);
                filter.Clicked += (package, b) =>
                {
                    // Each click stores the filter's new state and reloads the list.
                    AppliedFilters[package] = b;
                    ShowRecipes();
                };
            }
        }

        private void InitializeSearchBar()
        {
            if (inputField != null)
            {
                inputField.onValueChanged.AddListener(OnSearchValueChanged);
                inputField.onSelect.AddListener(GamepadInputHandler.OpenWindow);
            }

            if (clearTextButton != null)
            {
                clearTextButton.onClick.AddListener(ClearTextFilter);
            }
        }

        private void OnGamepadInputReceived(string desiredText)
        {
            inputField.text = desiredText;
        }

        private void ClearTextFilter()
        {
            currentSearchValue = string.Empty;
            ShowRecipes();
        }

        private void Update()
        {
            FakeCanvasPointer.ControlVerticalScroll(scroll, scrollMultiplier);
        }

        private void OnDestroy()
        {
            DeinitializeSearchBar();
            DeinitializeButtons();
        }

        private void DeinitializeButtons()
        {
            showOwnedRecipesButton.onClick.RemoveAllListeners();
            showUnownedRecipesButton.onClick.RemoveAllListeners();
            showCustomMenuRecipesButton.onClick.RemoveAllListeners();
        }

        private void DeinitializeSearchBar()
        {
            if (inputField.IsNotNull())
            {
                inputField.onValueChanged.RemoveListener(OnSearchValueChanged);
                if (GamepadInputHandler.IsNotNull())
                {
                    inputField.onSelect.RemoveListener(GamepadInputHandler.OpenWindow);
                }
            }

            if (clearTextButton.IsNotNull())
            {
                clearTextButton.onClick.RemoveListener(ClearTextFilter);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            searchAndFilterPanel.SetActive(false);
            // The load coroutine runs on Game.Coroutines rather than on this component, so it is
            // stopped here; this also clears loadingRecipes so the next ShowRecipes is not
            // ignored.
            StopAndResetCoroutine(showRoutine);
        }

        private void OnSearchValueChanged(string newValue)
        {
            currentSearchValue = newValue;

            // Only buttons from the last load are checked, and they are switched with SetActive
            // directly, so a button hidden by text stays in visible and shows again once the text
            // matches. Example: typing "egg" hides a "Tomato Salad" button, and deleting the text
            // shows it again.
            foreach (var slot in visible)
            {
                var newActiveValue = DoesElementMatchSearch(slot.Recipe, GetSearchKeys());
                slot.gameObject.SetActive(newActiveValue);
            }
        }

        public void ResetFilters()
        {
            foreach (var filter in filters)
            {
                filter.ResetValues();
            }

            // The keys are copied so the loop does not enumerate the dictionary it writes to.
            foreach (var key in new List<Recipes.RecipePackage>(AppliedFilters.Keys))
            {
                AppliedFilters[key] = false;
            }
            ShowRecipes();
        }

        public void ShowRecipes()
        {
            if (loadingRecipes)
            {
                return;
            }

            StopAndResetCoroutine(showRoutine);
            // The tutorial trigger is on only in the view that the not-owned switcher stands for.
            tutorialTrigger.SetActive(currentRecipesView == notOwnedButtonSwitcher.ViewType);
            EnableUIElements();

            RetrieveRecipes(out var recipes);
            // The coroutine gets the list only after both filters, so it shows what they kept.
            FilterByAdvancedCriteria(ref recipes);
            showRoutine = Game.Coroutines.StartCoroutine(ShowButtons(recipes));

            // Filter buttons stay locked and the loading wheel shows until one frame after
            // ShowButtons finishes.
            ToggleSearchLocked(false);
            scroll.value = 1f;
        }

        private void EnableUIElements()
        {
            gameObject.SetActive(true);
            searchAndFilterPanel.SetActive(true);

            notOwnedButtonSwitcher.SetSelected(currentRecipesView == notOwnedButtonSwitcher.ViewType);
            ownedButtonSwitcher.SetSelected(currentRecipesView == ownedButtonSwitcher.ViewType);
            customMenuButtonSwitcher.SetSelected(currentRecipesView == customMenuButtonSwitcher.ViewType);
        }

        private void RetrieveRecipes(out List<Recipe> recipes)
        {
            recipes = new List<Recipe>();
            switch (currentRecipesView)
            {
                case RecipesViewTypes.OwnedRecipes:
                    // The sort key is the UnlockFame of the upgrade recipe's template; a recipe
                    // whose UpgradeID is -1 uses -1 itself as the key. Ties sort by localized
                    // name.
                    recipes = System.Linq.Enumerable.ToList(LanleTix.TemporalSingleton<RecipesManager>.Me.knownRecipes.OrderBy(r => r.UpgradeID != -1 ? LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(r.UpgradeID).UnlockFame : r.UpgradeID).ThenBy(x => Localization.Get(x)));
                    break;

                case RecipesViewTypes.UnownedRecipes:
                    recipes = System.Linq.Enumerable.ToList(LanleTix.TemporalSingleton<RecipesManager>.Me.lockedRecipes.OrderBy(r => r.UnlockFame).ThenBy(x => Localization.Get(x)));
                    break;

                case RecipesViewTypes.CustomMenuRecipes:
                    // Custom menu recipes come in menu order, one template per menu ID. They load
                    // only when the service exists, menu selection is unlocked and the custom menu
                    // is not attending a contest; otherwise the list stays empty and an error is
                    // logged.
                    if (Game.Services.TryGetService(out ClassicGameService gameService)
                        && gameService.MenuService.IsMenuSelectionUnlocked)
                    {
                        if (GUIKitchen.Me.BasicCustomMenu.isAttendingContest != true)
                        {
                            foreach (var id in gameService.MenuService.MenuItemsManager.CurrentMenu)
                            {
                                recipes.Add(LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(id));
                            }
                            break;
                        }
                    }

                    Debug.LogError("CurrentRecipesView had no value/had default value, this should not happen. Early return.");
                    return;

                case RecipesViewTypes.None:
                default:
                    Debug.LogError("CurrentRecipesView had no value/had default value, this should not happen. Early return.");
                    break;
            }
        }

        private void FilterByAdvancedCriteria(ref List<Recipe> recipes)
        {
            // Group filtering runs before name filtering, and each step can only shrink the list
            // the coroutine will show.
            FilterContentByGroups(ref recipes);
            FilterContentByName(ref recipes);
        }

        /// <summary>
        /// A slot stays only if its recipe is in the list and either no package filter is on or the
        /// recipe's package is one of the selected ones. Selected packages combine as OR. Buttons
        /// that fail are hidden, and failing recipes are removed from the list, with or without a
        /// button.
        /// </summary>
        private void FilterContentByGroups(ref List<Recipe> recipes)
        {
            var filterKeys = new List<Recipes.RecipePackage>();
            foreach (var pair in AppliedFilters)
            {
                if (pair.Value)
                {
                    filterKeys.Add(pair.Key);
                }
            }

            foreach (var slot in spawned)
            {
                var shouldBeShown = recipes.Contains(slot.Recipe);
                // Example: with filter A on and B off, filterKeys is [A], so a button whose recipe
                // is of package B is hidden even though its recipe is in the list.
                var applyFilter = AppliedFilters.None(x => x.Value) || filterKeys.Contains(slot.Recipe.RecipePackageType);

                if (!shouldBeShown || !applyFilter)
                {
                    SetButtonVisibility(slot, false);
                    recipes.Remove(slot.Recipe);
                }
            }
            recipes.RemoveAll(r => AppliedFilters.Any(x => x.Value) && !filterKeys.Contains(r.RecipePackageType));
        }

        private void FilterContentByName(ref List<Recipe> recipes)
        {
            var searchKeys = GetSearchKeys();
            // Enumerable.Except also drops duplicate entries, keeping the first of each in the
            // original order.
            recipes = recipes.Except(recipes.Where(x => !DoesElementMatchSearch(x, searchKeys))).ToList();
        }

        private List<string> GetSearchKeys()
        {
            // Example: "  Egg  Soup" splits into "", "", "Egg", "", "Soup"; the blanks are
            // removed, with i stepping back after each removal, and the rest are lowercased to
            // "egg" and "soup".
            var result = new List<string>(currentSearchValue.Split(' '));
            for (var i = 0; i < result.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(result[i]))
                {
                    result.RemoveAt(i);
                    i--;
                }
                else
                {
                    result[i] = result[i].ToLowerInvariant();
                }
            }

            return result;
        }

        private bool DoesElementMatchSearch(Recipe targetRecipe, IReadOnlyList<string> searchKeys)
        {
            // No keys means the search text is empty or all spaces, which matches every recipe.
            if (searchKeys.Count() == 0)
            {
                return true;
            }

            // Every key must match, either in the localized recipe name or in a needed product's
            // group name, and one key matching neither rejects the recipe. Example: keys "egg" and
            // "fish" fail for a recipe named "Egg Soup" unless one of its product groups contains
            // "fish".
            foreach (var key in searchKeys)
            {
                var itemNameMatch = Localization.Get(targetRecipe).ToLowerInvariant().Contains(key);
                var neededProductMatch = AnyTranslatedNeededProductContainsString(targetRecipe, key);

                if (!itemNameMatch && !neededProductMatch)
                {
                    return false;
                }
            }

            return true;
        }

        private bool AnyTranslatedNeededProductContainsString(Recipe targetRecipe, string searchKey)
        {
            var neededProducts = targetRecipe.GetRecipeNeededProducts();
            List<string> translatedGroups = new List<string>();
            foreach (var product in neededProducts)
            {
                // The names compared belong to each product's group, not the product itself, and
                // are lowercased like the keys.
                var localized = Localization.Get(LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(product));
                translatedGroups.Add(localized.ToLowerInvariant());
            }

            foreach (var translatedName in translatedGroups)
            {
                if (translatedName.Contains(searchKey))
                {
                    return true;
                }
            }

            return false;
        }

        private IEnumerator ShowButtons(IEnumerable recipes)
        {
            // Set here and cleared at the end or by StopAndResetCoroutine, so ShowRecipes is
            // blocked for the whole load.
            loadingRecipes = true;
            visible.Clear();

            var count = 0;
            foreach (Recipe r in recipes)
            {
                var button = PrepareButton(r);
                // The last callback reloads the whole list.
                button.SetData(r, (recipe, showUpgraded) => { parent.ShowRecipeInfo(recipe, showUpgraded); }, button.BasicBuyAction, id => ShowRecipes());
                SetButtonVisibility(button, true);

                count++;
                // The first 12 buttons are bound in one frame, and after that the loop yields
                // after every third button. Example: 20 recipes bind 1 to 12, then 13 to 15, then
                // 16 to 18, then 19 and 20, over four frames.
                if (count >= 12 && count % 3 == 0)
                {
                    yield return null;
                }
            }

            Game.Coroutines.StartWaitForNextFrame(() => { ToggleSearchLocked(true); });
            // OnShow runs after every button is bound, so tutorial handlers act on the new
            // bindings.
            OnShow?.Invoke();

            loadingRecipes = false;
            yield break;
        }

        private void ToggleSearchLocked(bool desiredValue)
        {
            foreach (var filter in filters)
            {
                filter.ToggleButtonInteractability(desiredValue);
            }

            // Passing false turns off filter interaction and shows the loading wheel; true does
            // the reverse.
            loadingWheel.SetActive(!desiredValue);
        }

        private void SetButtonVisibility(ScreenGUIRecipeButton button, bool desiredValue)
        {
            if (desiredValue)
            {
                button.gameObject.SetActive(true);
                if (!visible.Contains(button))
                {
                    visible.Add(button);
                }
            }
            else
            {
                button.gameObject.SetActive(false);
                visible.Remove(button);
            }
        }

        private ScreenGUIRecipeButton PrepareButton(Recipe targetRecipe)
        {
            // Prefers a button already bound to the same recipe ID, then any inactive one, and
            // only then clones the template into the grid and adds it to the pool.
            var ret = spawned.FirstOrDefault(x => x.Recipe.ID == targetRecipe.ID);
            if (ret == null)
            {
                ret = spawned.FirstOrDefault(x => !x.gameObject.activeSelf);
                if (ret == null)
                {
                    ret = Instantiate(buttonTemplate, buttonGrid);
                    spawned.Add(ret);
                }
            }

            ret.Parent = this;
            return ret;
        }

        public void RefreshButtons()
        {
            foreach (var slot in spawned)
            {
                // Only active buttons are refreshed.
                if (slot.gameObject.activeSelf)
                {
                    slot.RefreshButton();
                }
            }
        }

        public void SetButtonsClickable(List<int> ids, bool clickable, bool reset = false)
        {
            if (reset)
            {
                // Reset clears every OnShow handler, including those added by SetButtonsBuyable
                // and HighlightRecipe.
                OnShow = null;
            }

            SetClickable(ids, clickable, reset);
            // The setting is applied now and again after each later load.
            OnShow += () => { SetClickable(ids, clickable, reset); };
        }

        private void SetClickable(List<int> ids, bool clickable, bool reset = false)
        {
            foreach (var slot in spawned)
            {
                if (slot.Recipe != null && ids.Contains(slot.Recipe.ID))
                {
                    slot.CanClickInTutorial = clickable;
                }
                else
                {
                    // With an empty ID list, every button becomes clickable; otherwise listed
                    // buttons get the requested value and every other button is made unclickable.
                    // Example: ids [5] with clickable true leaves only recipe 5 clickable.
                    slot.CanClickInTutorial = ids.Count == 0;
                }
            }
        }

        public void SetButtonsBuyable(List<int> ids, bool buyable, bool reset = false)
        {
            if (reset)
            {
                OnShow = null;
            }

            SetBuyable(ids, buyable, reset);
            OnShow += () => { SetBuyable(ids, buyable, reset); };
        }

        private void SetBuyable(List<int> ids, bool buyable, bool reset = false)
        {
            foreach (var slot in spawned)
            {
                if (slot.Recipe != null && ids.Contains(slot.Recipe.ID))
                {
                    slot.CanBuyInTutorial = buyable;
                }
                else
                {
                    // Same rule as SetClickable: an empty list makes every button buyable, and a
                    // non-empty list makes unlisted buttons unbuyable.
                    slot.CanBuyInTutorial = ids.Count == 0;
                }
            }
        }

        public void HighlightRecipe(int ID, bool on, bool buyButton)
        {
            if (on)
            {
                Highlights(ID, on, buyButton);
                OnShow += () => { Highlights(ID, on, buyButton); };
            }
            else
            {
                // Turning a highlight off clears all OnShow handlers, not only the highlight ones,
                // and then removes the highlight.
                OnShow = null;
                Highlights(ID, on, buyButton);
            }
        }

        private void Highlights(int ID, bool on, bool buyButton)
        {
            foreach (var r in spawned)
            {
                // The matching button gets only the chosen kind of highlight; every other button
                // has both kinds turned off.
                if (r.Recipe != null && r.Recipe.ID == ID)
                {
                    if (buyButton)
                    {
                        r.HighlightBuyButton(on);
                    }
                    else
                    {
                        r.Highlight(on);
                    }
                }
                else
                {
                    r.HighlightBuyButton(false);
                    r.Highlight(false);
                }
            }
        }

        private void StopAndResetCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                Game.Coroutines.StopCoroutine(coroutine);
            }
            loadingRecipes = false;
        }

        private void DisableChangeableRecipes()
        {
            foreach (var slot in spawned)
            {
                // Goes through SetButtonVisibility so that visible is emptied along with the
                // hiding.
                SetButtonVisibility(slot, false);
            }
        }
    }
}
