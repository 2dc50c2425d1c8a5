/*
 * Builds and filters a scrollable list of sandbox recipe buttons. On its first call only, Show
 * starts a coroutine that orders recipes by the serialized content-ID list and fills pooled or new
 * buttons a few per frame. Clicking a button passes its recipe to the window manager's
 * ShowDetails. Package toggles and the search field both feed RefreshButtons, which hides any
 * button that fails either the package filter or the word search. The content size fitter runs for
 * one frame so the content gets its size, then that size is kept and the fitter is turned off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI.ScreenUI
{
	public class ScreenGUISandboxRecipeStarter : MonoBehaviour
	{
		[Header("Sandbox recipe starter")]
		[SerializeField]
		private ScreenGUISandbox windowManager;

		[SerializeField]
		private SandboxRecipeButton prefabRecipeButton;

		[SerializeField]
		private RectTransform rtContentParent;

		[SerializeField]
		private ContentSizeFitter csfContent;

		[SerializeField]
		private List<string> contentIDSortOrder;

		[SerializeField]
		private Scrollbar scrContentScroll;

		[SerializeField]
		private List<GUIGameModeSelectable> filters = new List<GUIGameModeSelectable>();

		[SerializeField]
		private TMP_InputField inputField;

		/// <summary>
		/// Maps each filter's package to whether it is checked. Start adds one false entry per
		/// filter, so two filters with the same package make Add throw.
		/// </summary>
		private Dictionary<Recipes.RecipePackage, bool> AppliedFilters { get; } = new Dictionary<Recipes.RecipePackage, bool>();

		private GUISteamGamepadInputHandler gamepadInputHandler;

		/// <summary>
		/// Created and initialized on first access; OnEnable runs before Start, so it normally
		/// builds the handler there.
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

		[SerializeField]
		private Button clearTextButton;

		private bool ready;

		private List<SandboxRecipeButton> lstRecipeButtons = new List<SandboxRecipeButton>();

		private string currentSearchValue = string.Empty;

		/// <summary>
		/// Turning the fitter on schedules SaveAndDisableContentFitter for the next frame, so
		/// layout runs once with the fitter active; setting the same value or false does nothing
		/// more.
		/// </summary>
		private bool ContentFitterActive
		{
			get
			{
				return ((Behaviour)(object)csfContent).enabled;
			}
			set
			{
				if (((Behaviour)(object)csfContent).enabled != value)
				{
					((Behaviour)(object)csfContent).enabled = value;
					if (((Behaviour)(object)csfContent).enabled)
					{
						Game.Coroutines.StartWaitForNextFrame(SaveAndDisableContentFitter);
					}
				}
			}
		}

		private void Awake()
		{
			// Includes inactive children, so buttons already under the content parent are reused
			// by PrepareButton before any are instantiated.
			lstRecipeButtons = rtContentParent.GetComponentsInChildren<SandboxRecipeButton>(true).ToList();
		}

		private void Start()
		{
			foreach (GUIGameModeSelectable filter in filters)
			{
				AppliedFilters.Add(filter.RecipeType, false);
				// Each toggle records its package's new state and re-filters immediately.
				filter.Clicked += delegate(Recipes.RecipePackage package, bool b)
				{
					AppliedFilters[package] = b;
					RefreshButtons();
				};
			}
			if ((UnityEngine.Object)(object)inputField != null)
			{
				inputField.onValueChanged.AddListener(OnSearchValueChanged);
				// Selecting the field opens the gamepad text window; the text it returns on
				// WindowClosed is written back into the field by OnGamepadInputReceived.
				inputField.onSelect.AddListener(GamepadInputHandler.OpenWindow);
			}
			if ((UnityEngine.Object)(object)clearTextButton != null)
			{
				clearTextButton.onClick.AddListener(ClearTextFilter);
			}
		}

		private void OnEnable()
		{
			GamepadInputHandler.WindowClosed += OnGamepadInputReceived;
		}

		private void OnDisable()
		{
			GamepadInputHandler.WindowClosed -= OnGamepadInputReceived;
		}

		private void OnGamepadInputReceived(string desiredText)
		{
			inputField.text = desiredText;
		}

		private void Update()
		{
			// Polled every frame so the content scrollbar follows FakeCanvasPointer input.
			FakeCanvasPointer.ControlVerticalScroll(scrContentScroll, 1f, false, true);
		}

		private void OnDestroy()
		{
			if (((UnityEngine.Object)(object)inputField).IsNotNull())
			{
				inputField.onValueChanged.RemoveListener(OnSearchValueChanged);
			}
			if (((UnityEngine.Object)(object)clearTextButton).IsNotNull())
			{
				clearTextButton.onClick.RemoveListener(ClearTextFilter);
			}
			if (GamepadInputHandler.IsNotNull())
			{
				GamepadInputHandler.WindowClosed -= OnGamepadInputReceived;
			}
		}

		/// <summary>
		/// Clears only the stored search value; the input field's text is not touched here.
		/// </summary>
		private void ClearTextFilter()
		{
			currentSearchValue = string.Empty;
			RefreshButtons();
		}

		public void Show()
		{
			base.gameObject.SetActive(true);
			SpawnRecipeButtons();
			// Set after the build starts, so the fitter is active while buttons are added and is
			// switched off one frame later.
			ContentFitterActive = true;
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}

		/// <summary>
		/// A button stays visible only if it passes both the package filter and the search; with no
		/// toggle checked every package passes, otherwise only checked ones do, so with A on and B
		/// off a B recipe is hidden.
		/// </summary>
		private void RefreshButtons()
		{
			List<Recipes.RecipePackage> checkedPackages = new List<Recipes.RecipePackage>();
			foreach (KeyValuePair<Recipes.RecipePackage, bool> appliedFilter in AppliedFilters)
			{
				if (appliedFilter.Value)
				{
					checkedPackages.Add(appliedFilter.Key);
				}
			}
			foreach (SandboxRecipeButton lstRecipeButton in lstRecipeButtons)
			{
				bool passesPackageFilter = (!checkedPackages.Contains(lstRecipeButton.Recipe.RecipePackageType)) ? AppliedFilters.None((KeyValuePair<Recipes.RecipePackage, bool> x) => x.Value) : true;
				bool matchesSearch = DoesElementMatchSearch(lstRecipeButton.Recipe, GetSearchKeys());
				bool active = passesPackageFilter && matchesSearch;
				((Component)(object)lstRecipeButton).gameObject.SetActive(active);
			}
		}

		private List<string> GetSearchKeys()
		{
			// Splits on single spaces and drops blank pieces, so "  Iron  Ore" gives ["iron",
			// "ore"]; stepping i back after RemoveAt keeps the next piece from being skipped.
			List<string> searchKeys = new List<string>(currentSearchValue.Split(' '));
			for (int i = 0; i < searchKeys.Count; i++)
			{
				if (string.IsNullOrWhiteSpace(searchKeys[i]))
				{
					searchKeys.RemoveAt(i);
					i--;
					continue;
				}
				searchKeys[i] = searchKeys[i].ToLowerInvariant();
			}
			return searchKeys;
		}

		/// <summary>
		/// Every key must appear in the recipe's localized name or in one of its needed product
		/// groups, not necessarily the same field: "iron ore" needs both "iron" and "ore"
		/// somewhere. No keys means every recipe matches.
		/// </summary>
		private bool DoesElementMatchSearch(Recipe targetRecipe, IReadOnlyList<string> searchKeys)
		{
			if (searchKeys.Count() == 0)
			{
				return true;
			}
			foreach (string searchKey in searchKeys)
			{
				bool nameMatches = Localization.Get(targetRecipe).ToLowerInvariant().Contains(searchKey);
				bool productMatches = AnyTranslatedNeededProductContainsString(targetRecipe, searchKey);
				if (!nameMatches && !productMatches)
				{
					return false;
				}
			}
			return true;
		}

		private bool AnyTranslatedNeededProductContainsString(Recipe targetRecipe, string searchKey)
		{
			// Lowercases each needed product's localized group name, then returns true on the
			// first one containing the key.
			List<int> recipeNeededProducts = targetRecipe.GetRecipeNeededProducts(true);
			List<string> productGroupNames = new List<string>();
			foreach (int item in recipeNeededProducts)
			{
				string text = Localization.Get(ProductsManager.Me.GetProductGroup(item));
				productGroupNames.Add(text.ToLowerInvariant());
			}
			foreach (string productGroupName in productGroupNames)
			{
				if (productGroupName.Contains(searchKey))
				{
					return true;
				}
			}
			return false;
		}

		private void OnSearchValueChanged(string newValue)
		{
			currentSearchValue = newValue;
			RefreshButtons();
		}

		public void ResetFilters()
		{
			foreach (GUIGameModeSelectable filter in filters)
			{
				filter.ResetValues();
			}
			// Keys are copied first because writing to the dictionary while enumerating its Keys
			// collection throws.
			List<Recipes.RecipePackage> packages = new List<Recipes.RecipePackage>(AppliedFilters.Keys);
			foreach (Recipes.RecipePackage item in packages)
			{
				AppliedFilters[item] = false;
			}
			RefreshButtons();
		}

		private void SpawnRecipeButtons()
		{
			// The ready flag limits the build to the first Show. Hiding every pooled button first
			// lets PrepareButton treat each one as free.
			if (!ready)
			{
				ready = true;
				foreach (SandboxRecipeButton lstRecipeButton in lstRecipeButtons)
				{
					((Component)(object)lstRecipeButton).gameObject.SetActive(false);
				}
				Game.Coroutines.StartCoroutine(CreateRecipeButtons());
			}
		}

		private IEnumerator CreateRecipeButtons()
		{
			// Computed once, when the coroutine starts.
			List<Recipe> sortedRecipes = GetSortedRecipes();
			int count = 0;
			foreach (Recipe sortedRecipe in sortedRecipes)
			{
				Recipe recipe = sortedRecipe;
				count++;
				SandboxRecipeButton sandboxRecipeButton = PrepareButton();
				sandboxRecipeButton.SetData(recipe, delegate
				{
					windowManager.ShowDetails(recipe);
				});
				((Component)(object)sandboxRecipeButton).gameObject.SetActive(true);
				// Yields one frame after every third button from the twelfth on: with 20 recipes
				// the first 12 appear at once, then it pauses after 12, 15 and 18.
				if (count >= 12 && count % 3 == 0)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// Recipes whose content ID is listed come first, grouped in list order, and the rest
		/// follow in manager order; an ID listed twice adds its recipes twice, because only the
		/// second loop checks Contains.
		/// </summary>
		private List<Recipe> GetSortedRecipes()
		{
			List<Recipe> recipes = RecipesManager.Me.GetRecipes();
			List<Recipe> sortedRecipes = new List<Recipe>();
			foreach (string sortOrderId in contentIDSortOrder)
			{
				foreach (Recipe recipe in recipes)
				{
					if (recipe.GetContentID() == sortOrderId)
					{
						sortedRecipes.Add(recipe);
					}
				}
			}
			foreach (Recipe recipe in recipes)
			{
				if (!sortedRecipes.Contains(recipe))
				{
					sortedRecipes.Add(recipe);
				}
			}
			return sortedRecipes;
		}

		private SandboxRecipeButton PrepareButton()
		{
			// Takes the first inactive button. The build hid them all and activates each one it
			// fills, so each recipe gets a different button.
			SandboxRecipeButton sandboxRecipeButton = lstRecipeButtons.FirstOrDefault((SandboxRecipeButton x) => !((Component)(object)x).gameObject.activeSelf);
			if ((UnityEngine.Object)(object)sandboxRecipeButton == null)
			{
				sandboxRecipeButton = UnityEngine.Object.Instantiate(prefabRecipeButton, rtContentParent);
				lstRecipeButtons.Add(sandboxRecipeButton);
			}
			return sandboxRecipeButton;
		}

		private void SaveAndDisableContentFitter()
		{
			// Keeps the size the fitter computed: it is read before disabling and written back
			// afterwards, so the content keeps that size.
			Vector2 sizeDelta = ((RectTransform)((Component)(object)csfContent).transform).sizeDelta;
			ContentFitterActive = false;
			((RectTransform)((Component)(object)csfContent).transform).sizeDelta = sizeDelta;
		}
	}
}
