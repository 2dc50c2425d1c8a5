/*
 * Lists the superhot recipes as a grid of GUISuperhotElement cards and loads each card's
 * leaderboard scores as its row comes into view. InitView runs once. It loads the recipes, reads
 * the column count from the grid layout, spawns the cards and fetches the first two rows. It also
 * hooks the scroll handler, which fetches one more row whenever the vertical position has moved
 * far enough. Results come back through FillFetchedData to the card with the same recipe ID. Show
 * resets the loading icons and reselects the first card, Hide drops pending requests, and Update
 * adds joystick controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
    public class GUISuperhot : GUISingleInitWindow
    {
        [SerializeField] private GUISuperhotElement elementPrefab;
        [SerializeField] private RectTransform contentParent;
        [SerializeField] private GUIJoystickScrollViewUpdater scrollTracker;
        [SerializeField] private ScrollRect scrollView;

        [SerializeField] private List<Sprite> availableBackgroundForElements;

        /// <summary>
        /// Vertical scroll position at the last scroll fetch, starting at the top, 1.
        /// </summary>
        private float LastScrollYValue { get; set; } = 1f;
        /// <summary>
        /// Change in vertical scroll position from the last fetch that must be exceeded before a
        /// new fetch.
        /// </summary>
        private float OnScrollValueDownload { get; set; } = 0.1f;
        /// <summary>
        /// Cards per grid row; InitView replaces the default with the grid layout's constraint
        /// count.
        /// </summary>
        private int NumberOfElementsInRow { get; set; } = 4;

        private List<Recipe> SuperhotRecipes { get; set; } = new List<Recipe>();
        private List<GUISuperhotElement> SpawnedElements { get; set; } = new List<GUISuperhotElement>();
        private GUISuperhotElement SelectedElement { get; set; }

        private RecipeLeaderboardDataFetcher LeaderboardDataFetcher { get; set; } = new RecipeLeaderboardDataFetcher();

        public override void Show(Action onBack, Action onHide)
        {
            base.Show(onBack, onHide);
            ResetAllSpawnedElements();
            SelectFirstRecipe();
        }

        public override void Hide()
        {
            base.Hide();
            SelectedElement?.Highlight(false);
            LeaderboardDataFetcher?.DiscardCurrentRequests();
        }

        public void SetSelectedElement(GUISuperhotElement elem)
        {
            SelectedElement = elem;
        }

        /// <summary>
        /// Without a joystick, the base cancel handling and the scroll tracker run every frame.
        /// With a joystick, they run only while a card holds the selection: Accept then presses
        /// that card's play button, and the second accept input opens native leaderboards when that
        /// button is shown. When no card is selected, cancel returns the selection to the last
        /// selected card instead of closing the window.
        /// </summary>
        protected override void Update()
        {
            if (!Game.Input.JoystickControl)
            {
                base.Update();
                scrollTracker.Update(SpawnedElements.Select(x => x.gameObject), false);
                return;
            }

            if (SpawnedElements.Any(x => EventSystem.current.currentSelectedGameObject == x.gameObject))
            {
                base.Update();
                scrollTracker.Update(SpawnedElements.Select(x => x.gameObject), false);

                if (SelectedElement != null && Game.Input.Accept.GetButtonDown())
                {
                    SelectedElement.btnPlay.onClick.Invoke();
                    return;
                }

                if (BC.GamingPlatforms.GamingPlatformManager.Leaderboards.SupportsNativeUi && SelectedElement != null && SelectedElement.btnNativeLeaderboards.gameObject.activeSelf && Game.Input.UIAccept2.GetButtonDown())
                {
                    SelectedElement.btnNativeLeaderboards.onClick.Invoke();
                    return;
                }
            }
            else if (Game.Input.UICancel.GetButtonDown())
            {
                EventSystem.current.SetSelectedGameObject(SelectedElement.gameObject);
            }
        }

        protected override void InitView()
        {
            base.InitView();
            SuperhotRecipes = Game.Configurations.Common.Recipes.GetRecipesByContentID("superhot");
            scrollView.onValueChanged.AddListener(SuperhotScroll);
            NumberOfElementsInRow = scrollView.GetComponentInChildren<GridLayoutGroup>().constraintCount;
            SpawnRecipeElements();
            InitFirstRecipes();
            SelectFirstRecipe();
        }

        private void SpawnRecipeElements()
        {
            // Backgrounds are drawn without repeats from a pool that refills when empty. With 3
            // sprites and 7 recipes, cards 1 to 3 get three different sprites, as do cards 4 to 6,
            // and card 7 takes any of them.
            List<Sprite> availableSprites = new List<Sprite>();
            availableSprites.AddRange(availableBackgroundForElements);
            for (int i = 0; i < SuperhotRecipes.Count; i++)
            {
                if (availableSprites.Count < 1)
                {
                    availableSprites.AddRange(availableBackgroundForElements);
                }

                Sprite chosenSprite = availableSprites.RandomElement();
                availableSprites.Remove(chosenSprite);
                SpawnRecipeElement(SuperhotRecipes[i], chosenSprite);
            }
        }

        private void SelectFirstRecipe()
        {
            // With a joystick, navigation is set up and the first card is selected on the next
            // frame; with a mouse, navigation between cards is turned off.
            if (Game.Input.JoystickControl)
            {
                Game.Coroutines.StartWaitForNextFrame(() =>
                {
                    SpawnedElements.Select(x => x.GetComponent<Selectable>()).ToArray().SetAutoNavigation(true, true);
                    EventSystem.current.SetSelectedGameObject(SpawnedElements.First().gameObject);
                });
            }
            else
            {
                SpawnedElements.Select(x => x.GetComponent<Selectable>()).ToArray().SetNoNavigation();
            }
        }

        private void ResetAllSpawnedElements()
        {
            foreach (GUISuperhotElement elem in SpawnedElements)
            {
                elem.SetFetchInProcess(false);
            }
        }

        private void InitFirstRecipes()
        {
            // Fetches the first two rows, for example 8 recipes with 4 cards per row.
            FetchServerData(SuperhotRecipes.Take(NumberOfElementsInRow * 2).Select(recipe => recipe.ID).ToList());
        }

        /// <summary>
        /// Starts the request, then shows the loading icon on each card whose recipe ID is listed;
        /// IDs with no card are skipped, and a result arriving later hides the icon again.
        /// </summary>
        private void FetchServerData(List<int> recipesToFetchIDs, bool forceStop = true)
        {
            LeaderboardDataFetcher.FetchRecipesLeaderBoardData(recipesToFetchIDs, FillFetchedData, forceStop);
            foreach (int id in recipesToFetchIDs)
            {
                SpawnedElements.FirstOrDefault(element => element.Recipe.ID == id)?.SetFetchInProcess();
            }
        }

        private void SuperhotScroll(Vector2 scrollData)
        {
            if (Mathf.Abs(LastScrollYValue - scrollData.y) > OnScrollValueDownload)
            {
                IEnumerable<GUISuperhotElement> activeElements = SpawnedElements.Where(element => element.gameObject.activeInHierarchy);
                // Row index from the scroll position, top row at y 1 and last row at y 0; e.g. 12
                // elements, 4 per row, y 0.5: round(0.5 * 2) * 4 = 4.
                int rowCount = Mathf.CeilToInt(activeElements.Count() / (float)NumberOfElementsInRow);
                int olderElements = Mathf.Clamp(Mathf.RoundToInt((1f - scrollData.y) * (rowCount - 1)), 0, Mathf.Max(rowCount - 1, 0)) * NumberOfElementsInRow;
                // Stored only when a fetch starts, so small scrolls add up until together they
                // pass the threshold.
                LastScrollYValue = scrollData.y;
                FetchServerData(activeElements.Skip(olderElements).Take(NumberOfElementsInRow).Select(element => element.Recipe.ID).ToList(), false);
                Debug.Log("DOWNLOAD DATA");
            }
        }

        private void FillFetchedData(RecipeLeaderboardData recipeLeaderboardData)
        {
            // Results for recipes with no card are ignored.
            SpawnedElements.FirstOrDefault(element => element.Recipe.ID == recipeLeaderboardData.recipeID)
                ?.SetFetchedData(recipeLeaderboardData);
        }

        private void SpawnRecipeElement(Recipe r, Sprite background)
        {
            GUISuperhotElement element = Instantiate(elementPrefab, contentParent);
            SpawnedElements.Add(element);

            Action onNativeCLicked = null;
            if (BC.GamingPlatforms.GamingPlatformManager.Leaderboards.SupportsNativeUi)
            {
                onNativeCLicked = () => {
                    // The native board's name is the recipe leaderboard prefix followed by the
                    // recipe ID.
                    BC.GamingPlatforms.GamingPlatformManager.Leaderboards.ShowNativeLeaderboardUi(LeaderboardsManager.recipeLeaderboardPrefix + r.ID);
                };
            }

            // Cards start with zero scores, which show as dashes until fetched; selecting a card
            // records it as SelectedElement.
            element.Init(r, 0, 0, 0, () => SetSelectedElement(element), onNativeCLicked);
            element.SetBackground(background);
        }
    }
}
