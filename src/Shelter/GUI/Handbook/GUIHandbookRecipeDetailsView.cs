/*
 * Shows the details of one recipe in the handbook: name, icon, radiation value, source faction and
 * rank, ingredient products, component description lines, and pin and unpin buttons.
 * SetupForRecipe fills all of these and runs again on a language change so the text is rebuilt.
 * Pin state follows the events of the GUIHandbook singleton. HandleUpdate, called from outside,
 * handles the gamepad pin toggle and description scrolling. Start and OnDestroy pair the button
 * and handbook subscriptions, and Awake and OnDestroy pair the language subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookRecipeDetailsView : MonoBehaviour
	{
		[SerializeField] private Button backButton;
		
		[SerializeField] private Button pinButton;
		[SerializeField] private Button unpinButton;
		
		[SerializeField] private AutoLocalizedTextMeshProUGUI recipeNameLabel;
		[SerializeField] private AutoLocalizedTextMeshProUGUI recipeFactionNameLabel;
		
		[SerializeField] private TMP_Text recipeRankLabel;
		[SerializeField] private TextMeshProUGUI recipeRadiationLabel;
		
		[SerializeField] private Image recipeIconImage;
		[SerializeField] private ScrollRect descriptionScrollRect;
		
		[SerializeField] private float scrollSpeed = 10;
		
		[SerializeField] private GUIShelterHandbookRecipeIngredientsGrid recipeIngredientsGrid;

		[SerializeField] private GUIPinnedRecipeComponentInfo recipeComponentPrefab;
		[SerializeField] private Transform recipeComponentsParent;

		/// <summary>
		/// Component rows are destroyed and re-created on every setup, not pooled.
		/// </summary>
		private List<GUIPinnedRecipeComponentInfo> spawnedComponentsInfo = new();
		
		public event Action BackClicked;

		public Recipe CurrentRecipe { get; private set; }
		public bool IsActive { get; private set; }

		private void Awake()
		{
			Localization.OnLanguageChange += OnLanguageChange;
		}

		public void SetupForRecipe(Recipe recipe)
		{
			CurrentRecipe = recipe;
			recipeIngredientsGrid.SetData(GetRecipeProducts(recipe));
			// The label localizes its text automatically, so it is given a key built from the
			// recipe ID.
			recipeNameLabel.text = "recipe_" + recipe.ID;
			recipeIconImage.sprite = recipe.image;
			recipeRadiationLabel.text = RadiationCalculator.Calculate(recipe).ToString(); ;
			ShelterFaction sourceFaction = Game.CurrentShelterGameService.FactionsService.GetRecipeFactionSource(recipe);
			recipeFactionNameLabel.text = sourceFaction?.GetNameLocalizationdId() ?? string.Empty;
			recipeRankLabel.text = sourceFaction != null ? ShelterPresentationUtils.NumberToRoman(sourceFaction.Rank + 1) : string.Empty;
			SpawnRecipeComponents(recipe);
			
			// Updates the pin and unpin buttons for the new recipe, which may or may not be the
			// pinned one.
			HandleOnRecipePinned(GUIHandbook.Me.PinnedRecipe);
			
			// GetComponentsInChildren lists parents before their children. Walking the array
			// backwards rebuilds inner layout groups before the outer groups that size around
			// them.
			LayoutGroup[] layoutGroups = descriptionScrollRect.transform.GetComponentsInChildren<LayoutGroup>();
			for (int i = layoutGroups.Length - 1; i >= 0; i--)
			{
				LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)layoutGroups[i].transform);
			}
		}

		public void SetActive(bool isActive)
		{
			IsActive = isActive;
		}

		protected virtual void Start()
		{
			backButton.onClick.AddListener(BackButtonOnClick);

			pinButton.onClick.AddListener(PinButtonOnClick);
			unpinButton.onClick.AddListener(UnpinButtonOnClick);
			
			GUIHandbook.Me.RecipePinned += HandleOnRecipePinned;
			GUIHandbook.Me.RecipeUnpinned += RecipeUnpinned;
		}

		protected virtual void OnDestroy()
		{
			backButton.onClick.RemoveListener(BackButtonOnClick);
			
			pinButton.onClick.RemoveListener(PinButtonOnClick);
			unpinButton.onClick.RemoveListener(UnpinButtonOnClick);
			
			GUIHandbook.Me.RecipePinned -= HandleOnRecipePinned;
			GUIHandbook.Me.RecipeUnpinned -= RecipeUnpinned;
			
			Localization.OnLanguageChange -= OnLanguageChange;
		}

		public void HandleUpdate()
		{
			// The pin toggle works only while this view is active and a joystick is in use; the
			// scrolling below runs in every case.
			if (IsActive && Game.Input.JoystickControl)
			{
				if (Game.Input.ShelterHandbookPinRecipe.GetButtonDown())
				{
					if (GUIHandbook.Me.PinnedRecipe == CurrentRecipe)
					{
						UnpinButtonOnClick();
					}
					else
					{
						PinButtonOnClick(); 
					}
				}
			}
			
			FakeCanvasPointer.ControlVerticalScroll(descriptionScrollRect.verticalScrollbar, scrollSpeed, controlledWithStick: false);
		}

		private List<ProductGroup> GetRecipeProducts(Recipe recipe)
		{
			List<ProductGroup> products = new List<ProductGroup>();
			
			// Skips the mixture fluid and products that are melted versions of other products. If
			// Constants.Me or fluidInfos is null, the comparison is false, and only the melted
			// check can skip a product.
			foreach (int productId in recipe.GetRecipeNeededProducts(true))
			{
				if (productId == Constants.Me?.fluidInfos?.MixtureID || LanleTix.TemporalSingleton<ProductsManager>.Me.IsProductMeltedVersionOfAnotherProduct(productId))
				{
					continue;
				}

				products.Add(LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(productId));
			}
			return products;
		}

		private void BackButtonOnClick()
		{
			BackClicked?.Invoke();
		}

		private void SpawnRecipeComponents(Recipe recipe)
		{
			// Because every old row is destroyed and the list cleared, each description line below
			// instantiates a new row.
			spawnedComponentsInfo.ForEach(x => Destroy(x.gameObject));
			spawnedComponentsInfo.Clear();
			int index = 0;
			
			foreach (Recipes.DishComponentData componentData in recipe.components)
			{
				List<string> description = componentData.data.GetDescription();
				for (int j = 0; j < description.Count; j++)
				{
					// index counts the rows used across all components. For example, two
					// components with 2 and 1 lines fill rows 0, 1 and 2, and the component name
					// appears only on rows 0 and 2.
					index++;
					if (spawnedComponentsInfo.Count < index)
					{
						SpawnTemplateElement();
					}
					int elementIndex = index - 1;
					spawnedComponentsInfo[elementIndex].gameObject.SetActive(true);
					spawnedComponentsInfo[elementIndex].SetData(description[j], j == 0 ? componentData.ComponentName : "");
				}
			}

			for (int i = index; i < spawnedComponentsInfo.Count; i++)
			{
				spawnedComponentsInfo[i].gameObject.SetActive(false);
			}
			
			// Makes the parent layout recompute at once, so the new rows are placed within the
			// same frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)recipeComponentsParent);
		}

		private void SpawnTemplateElement()
		{
			spawnedComponentsInfo.Add(Instantiate(recipeComponentPrefab, recipeComponentsParent));
		}
		
		private void PinButtonOnClick()
		{
			GUIHandbook.Me.PinRecipe(CurrentRecipe);
		}

		private void UnpinButtonOnClick()
		{
			GUIHandbook.Me.UnpinRecipe();
		}
		
		/// <summary>
		/// Shows exactly one of the two buttons: unpin when the pinned recipe is this one, pin
		/// otherwise.
		/// </summary>
		private void HandleOnRecipePinned(Recipe pinnedRecipe)
		{
			pinButton.gameObject.SetActive(pinnedRecipe != CurrentRecipe);
			unpinButton.gameObject.SetActive(pinnedRecipe == CurrentRecipe);
		}

		/// <summary>
		/// After any unpin, the pin button is shown again, whichever recipe was unpinned.
		/// </summary>
		private void RecipeUnpinned()
		{
			pinButton.gameObject.SetActive(true);
			unpinButton.gameObject.SetActive(false);
		}
		
		private void OnLanguageChange(string language)
		{
			// Skipped before the first setup, since there is no recipe to rebuild.
			if (CurrentRecipe != null)
			{
				SetupForRecipe(CurrentRecipe);
			}
		}
	}
}
