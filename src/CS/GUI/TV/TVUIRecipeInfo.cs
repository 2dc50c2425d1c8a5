/*
 * Fills a recipe detail panel in one of two modes chosen by IsTV. SetData is the entry point. It
 * rebuilds the component rows, groups the needed products into three lists for
 * TVUIRecipeIngredientsInfo, and sets the name, picture and timer background. In TV mode, Update
 * then refreshes the countdown and ribbon sprites each frame. In notebook mode, SetData also draws
 * upgrade-level icons and income, cookie, fame and workload values, and sets up the pin toggle.
 * The pin toggle and a BuyRecipeButton upgrade event share RecipesManager.Me.pinnedRecipeTemplates
 * to pin or unpin the recipe on the TV.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CS.GUI.ScreenUI;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using Object = UnityEngine.Object;
namespace CS.GUI.TV
{
	public class TVUIRecipeInfo : MonoBehaviour
	{
		[SerializeField] private TVUI _tv;
		/// <summary>
		/// True selects the live TV countdown and special icon; false selects the notebook layout
		/// with levels, stats and pinning.
		/// </summary>
		[SerializeField] private bool IsTV = true;
		[SerializeField] private Text timer, name;
		[SerializeField] private Image dishPicture;
		[SerializeField] private Image timerBackground, specialIcon;
		[SerializeField] private TVUIComponentInfo componentInfoTemplate;
		[SerializeField] private Transform componentsParent;
		[SerializeField] private TVDestruction des;
		[SerializeField] private ContentSizeFitter contentScrollSizeFitter, ingredientScrollSizeFitter;
		[SerializeField] private TVUIRecipeIngredientsInfo ingredientsInfo;
		[SerializeField] private Scrollbar mainScroll;

		[Header("Dish pinning")]
		[SerializeField] private GameObject togglePinRecipeObject;
		[SerializeField] private Sprite pin;
		[SerializeField] private Sprite unpin;

		[Header("Notebook only")]
		[SerializeField] private Transform levelsGrid;
		[SerializeField] private GameObject goldLevelIcon, greyLevelIcon;
		[SerializeField] private Text recipeIncome, recipeCookies, recipeFame, recipeWorkload;

		public Recipe Recipe { get; private set; }

		private readonly List<GameObject> spawnedLevelIcons = new();
		private readonly List<TVUIComponentInfo> spawnedComponents = new();

		private Image pinRecipeImage;
		private BuyRecipeButton buyRecipeButton;
		public Sprite[] spritesToUse;
		/// <summary>
		/// Both caches start at values no real result can equal, so the first Update always applies
		/// a ribbon sprite.
		/// </summary>
		private int lastRibbonType = -1;
		private int lastTime = int.MaxValue;

		private void Start()
		{
			if (IsTV || togglePinRecipeObject.IsNull())
				return;

			bool isRecipeUnpinned = !RecipesManager.Me.lockedRecipes.Contains(Recipe);
			togglePinRecipeObject.SetActive(isRecipeUnpinned);
		}

		private void OnDestroy()
		{
		
			if (buyRecipeButton.IsNotNull())
			{
				// Removes the handler that HandlePinningRecipeElements adds, so the button no
				// longer calls into a destroyed panel.
				buyRecipeButton.OnUpgrade -= BuyRecipeButtonOnOnUpgrade;
			}
		}

		public void SetData(Recipe r)
		{
			Game.Coroutines.StartCoroutine(DisableFitterAfterTime());

			Recipe = r;
			// Clear runs before the rows are respawned, so rows from a previously shown recipe are
			// destroyed rather than stacked.
			Clear();

			SetDataWithOldMethod();

			PrepareIngredientsInfo(r);

			name.text = "recipe_" + Recipe.ID;
			if (Recipe.image)
			{
				dishPicture.enabled = true;
				dishPicture.sprite = Recipe.image;
			}
			else
			{
				dishPicture.enabled = false;
			}

			if (!IsTV && !GameManager.Me.GameState.HasFlag(GameState.Sandbox))
			{
				timer.text = Recipe.TimeToMinuteString(Recipe.EstimatedTime);

				//Determine order level
				if (r.IsUpgradable() || r.UpgradeTier > 1)
				{
					// Walks the upgrade chain to its last recipe so one icon is drawn per tier.
					// For example, a tier-2 recipe whose chain ends at tier 4 gets icons gold,
					// gold, grey, grey. The extra UpgradeTier > 1 check keeps the grid visible for
					// a final-tier recipe.
					levelsGrid.gameObject.SetActive(true);
					for (int i = 0; i < spawnedLevelIcons.Count; i++)
					{
						Destroy(spawnedLevelIcons[i]);
					}

					spawnedLevelIcons.Clear();

					Recipe final = r;
					while (final.IsUpgradable())
						final = RecipesManager.Me.GetRecipeTemplate(final.UpgradeID);

					int max = final.UpgradeTier;

					for (int u = 1; u <= max; u++)
					{
						spawnedLevelIcons.Add(Instantiate(u <= r.UpgradeTier ? goldLevelIcon : greyLevelIcon, levelsGrid));
					}

					foreach (var l in spawnedLevelIcons)
					{
						// Doubles the scale of each icon created above.
						l.transform.localScale *= 2;
					}
				}
				else
				{
					levelsGrid.gameObject.SetActive(false);
				}

				//Presentation panel
				recipeIncome.text = Recipe.Profit.ToString();
				recipeCookies.text = Recipe.CookingPointsGained.ToString();
				recipeFame.text = Recipe.BaseFameGain.ToString();
				if (recipeWorkload != null)
				{
					recipeWorkload.text = Recipe.WorkloadIntensity.ToString();
				}
			}

			if (timerBackground != null)
			{
				// The timer strip is hidden in sandbox mode, or when currentTime is exactly zero.
				var isTimeZero = (Recipe.currentTime == 0);
				if (GameManager.Me.GameState.HasFlag(GameState.Sandbox) || isTimeZero)
				{
					timerBackground.gameObject.SetActive(false);
				}
				else
				{
					timerBackground.gameObject.SetActive(true);
				}
			}

			mainScroll.value = 1;

			if (IsTV)
			{
				SpecialOrderIcon.Me.SetSpecialIcon(r, specialIcon, false);
			}
			else
			{
				HandlePinningRecipeElements();
			}
		}

		/// <summary>
		/// Enables both size fitters, lets layout run for one second, then disables each fitter and
		/// writes its measured sizeDelta back. The content keeps the fitted size without being
		/// resized again later.
		/// </summary>
		private IEnumerator DisableFitterAfterTime()
		{
			contentScrollSizeFitter.enabled = true;
			ingredientScrollSizeFitter.enabled = true;

			yield return new WaitForSeconds(1f);

			// ReSharper disable once PossibleNullReferenceException
			Vector2 originalSizeDelta = ((RectTransform)(contentScrollSizeFitter.transform)).sizeDelta;

			contentScrollSizeFitter.enabled = false;
			((RectTransform)(contentScrollSizeFitter.transform)).sizeDelta = originalSizeDelta;

			// ReSharper disable once PossibleNullReferenceException
			Vector2 originalSizeIngredient = ((RectTransform)(ingredientScrollSizeFitter.transform)).sizeDelta;

			ingredientScrollSizeFitter.enabled = false;
			((RectTransform)(ingredientScrollSizeFitter.transform)).sizeDelta = originalSizeIngredient;
		}

		private void SetDataWithOldMethod()
		{
			for (int i = 0; i < Recipe.components.Count; i++)
			{
				var c = Recipe.components[i];
				var inst = SpawnComponent();
				inst.SetData(c);
				spawnedComponents.Add(inst);
			}
		}

		private void PrepareIngredientsInfo(Recipe sourceRecipe)
		{
			// Product IDs are de-duplicated, ID 103 is dropped, and the rest are sorted ascending
			// before being mapped to product groups.
			List<int> ingredients = sourceRecipe.GetRecipeNeededProducts(true);
			List<int> ingredientsWithoutSoda = new();
			for (int i = 0; i < ingredients.Count; i++)
			{
				if (ingredientsWithoutSoda.Contains(ingredients[i])) continue;

				if (ingredients[i] != 103)
				{
					ingredientsWithoutSoda.Add(ingredients[i]);
				}
			}

			ingredientsWithoutSoda.Sort();
			List<ProductGroup> allSpotProductGroups = new();
			List<ProductGroup> basePlateProductGroups = new();
			List<ProductGroup> liquidProductGroups = new();
			List<ProductGroup> spicesProductGroups = new();

			for (int i = 0; i < ingredientsWithoutSoda.Count; i++)
			{
				allSpotProductGroups.Add(ProductsManager.Me.GetProductGroup(ingredientsWithoutSoda[i]));
			}

			for (int i = 0; i < allSpotProductGroups.Count; i++)
			{
				// Spice is tested before Liquid, so a group matching both goes to the spices list;
				// anything else counts as base plate. The three lists are passed in base, liquid,
				// spices order, and a separator goes before each non-empty list after the first.
				if (allSpotProductGroups[i].type.Is(ProductType.Spice))
				{
					spicesProductGroups.Add(allSpotProductGroups[i]);
				}
				else if (allSpotProductGroups[i].type.Is(ProductType.Liquid))
				{
					liquidProductGroups.Add(allSpotProductGroups[i]);
				}
				else
				{
					basePlateProductGroups.Add(allSpotProductGroups[i]);
				}
			}

			allSpotProductGroups.Clear();
			ingredientsInfo.FillIngredients(new List<List<ProductGroup>> { basePlateProductGroups, liquidProductGroups, spicesProductGroups });
		}

		private TVUIComponentInfo SpawnComponent()
		{
			return Instantiate(componentInfoTemplate, componentsParent, false);
		}

		public void Update()
		{
			// Nothing updates while the TV is broken, before a recipe is set, or in notebook mode.
			if (des && des.Broken)
				return;

			if (!Recipe)
				return;

			if (!IsTV)
				return;

			void UpdateUIElements()
			{
				var timeToMinuteString = Recipe.TimeToMinuteString(Recipe.RemainingTime);
				// The ribbons are only recomputed when the displayed text changes. When _tv is
				// set, the band sprite from the TV set is applied first. UpdateRibbon then
				// overwrites it only when the whole-second value changed and the band differs from
				// the last one.
				if (timer.text != timeToMinuteString)
				{
					timer.text = timeToMinuteString;
					var ratio = (Recipe.EstimatedTime - Recipe.currentTime) / Recipe.EstimatedTime;
					UpdateRibbonSprite(ratio);

					var sec = (int)Recipe.RemainingTime;
					if (sec != lastTime)
					{
						UpdateRibbon(ratio);
						lastTime = sec;
					}
				}
			}

			void UpdateRibbon(float value)
			{
				// Bands are >0.5 → 3, >0.2 → 2, >0 → 1, else 0. These map to spritesToUse[0]
				// through [3], so the array needs four entries. A value of 0.3 falls in band 2 and
				// uses spritesToUse[1].
				int ribType = 0;

				if (value > 0.5f)
					ribType = 3;
				else if (value > 0.2f)
					ribType = 2;
				else if (value > 0)
					ribType = 1;
				else
					ribType = 0;

				if (ribType != lastRibbonType)
				{
					switch (ribType)
					{
						case 3:
							timerBackground.sprite = spritesToUse[0];
							break;
						case 2:
							timerBackground.sprite = spritesToUse[1];
							break;
						case 1:
							timerBackground.sprite = spritesToUse[2];
							break;
						case 0:
							timerBackground.sprite = spritesToUse[3];
							break;
					}

					lastRibbonType = ribType;
				}
			}

			void UpdateRibbonSprite(float value)
			{
				// Without a TVUI reference the colour ribbons are skipped and only UpdateRibbon
				// sets the sprite.
				if (!_tv)
					return;

				var sp = _tv.Sprites.recipeRibbons;

				if (value > 0.5f)
				{
					SetRibbon(sp.green);
				}
				else if (value > 0.2f)
				{
					SetRibbon(sp.yellow);
				}
				else if (value > 0)
				{
					SetRibbon(sp.orange);
				}
				else
				{
					SetRibbon(sp.subzero);
				}
			}

			UpdateUIElements();
		}

		public void Back()
		{
			_tv?.ShowGrid();
		}

		private void SetRibbon(Sprite s)
		{
			timerBackground.sprite = s;
		}

		private void Clear()
		{
			foreach (var c in spawnedComponents)
			{
				Destroy(c.gameObject);
			}

			spawnedComponents.Clear();
		}

		public void TogglePinRecipeTemplateToTV()
		{
			// A pinned recipe is unpinned and the method stops there. Otherwise pinning happens
			// only when GUIKitchen.Me exists: the icon switches, a notification is raised and a TV
			// template is created.
			TryUnpinRecipe(out bool success);
			if (success) return;

			if (GUIKitchen.Me != null)
			{
				pinRecipeImage.sprite = unpin;
				GUINotificationsPanel.Me.NotifyRecipePinned(Recipe);
				TVUI.CreateRecipeTemplate(Recipe);
			}
		}

		private void TryUnpinRecipe(out bool success, int customRecipeID = -1)
		{
			// A negative customRecipeID means the displayed recipe; the upgrade event passes its
			// own ID instead.
			int recipeId = customRecipeID < 0 ? Recipe.ID : customRecipeID;
			if (RecipesManager.Me.pinnedRecipeTemplates.Contains(recipeId))
			{
				RecipesManager.Me.pinnedRecipeTemplates.Remove(recipeId);

				TVUI.RemoveOrder(RecipesManager.Me.GetRecipeTemplate(recipeId));
				pinRecipeImage.sprite = pin;
				success = true;
			}
			else
				success = false;
		}

		private void HandlePinningRecipeElements()
		{
			if (buyRecipeButton.IsNull())
			{
				buyRecipeButton = GetComponentInChildren<BuyRecipeButton>();
			}
			
			if (buyRecipeButton.IsNotNull())
			{
				// Removing before adding keeps exactly one subscription, however many times
				// SetData runs.
				buyRecipeButton.OnUpgrade -= BuyRecipeButtonOnOnUpgrade;
				buyRecipeButton.OnUpgrade += BuyRecipeButtonOnOnUpgrade;
			}
			
			if (!togglePinRecipeObject.IsNull())
			{
				var isRecipeUnpinned =  !RecipesManager.Me.lockedRecipes.Contains(Recipe);
				togglePinRecipeObject.SetActive(isRecipeUnpinned);
				if (pinRecipeImage.IsNull())
				{
					pinRecipeImage = togglePinRecipeObject.GetComponent<Image>();
				}
			}

			// Shows the pin sprite when the recipe is not pinned and the unpin sprite when it is.
			// Without an Image on the toggle nothing changes.
			if (!RecipesManager.Me.pinnedRecipeTemplates.Contains(Recipe.ID) && !pinRecipeImage.IsNull())
			{
				pinRecipeImage.sprite = pin;
			}
			else if (!pinRecipeImage.IsNull())
			{
				pinRecipeImage.sprite = unpin;
			}
		}

		private void BuyRecipeButtonOnOnUpgrade(int recipeID)
		{
			// Unpins the ID reported by the upgrade; the success flag is not used.
			TryUnpinRecipe(out bool success, recipeID);
		}
	}
}
