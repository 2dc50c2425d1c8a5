using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CS.GUI.TV;
using DG.Tweening;
using RecipeMenu;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI.ScreenUI {
	public class ScreenGUIRecipeButton : MonoBehaviour, IHighlightable, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler {
		[SerializeField] private Text nameText;
		public GameObject goldLevelIcon;
		public GameObject greyLevelIcon;
		[SerializeField] private new Transform levelsGrid;
		[SerializeField] private Image dishImage;
		[SerializeField] private Button leftArrow;
		[SerializeField] private Button rightArrow;
		[Header("Dish info animation")]
		[SerializeField] private float toggleInfoTime = 0.4f;
		[SerializeField] private float toggleNameTime = 0.4f;
		[SerializeField] private float toggleRibbonTime = 0.4f;
		private Action<Recipe, bool> Action;
		[SerializeField] private new BuyRecipeButton buyRecipeButton;
		[SerializeField] private Text recipeTime;
		[SerializeField] private Text recipeIncome;
		[SerializeField] private Text recipeFame;
		[SerializeField] private Text recipeCookies;
		[SerializeField] private GameObject tutorialHighlight;
		[SerializeField] private SelectedDeselectedSpriteSwitcher bgSwitcher;
		[SerializeField] private Ease animationEase;

		[Header("Dish pinning")]
		[SerializeField] private GameObject togglePinRecipeObject;
		[SerializeField] private Sprite pin;
		[SerializeField] private Sprite unpin;

		[SerializeField] protected Transform rtInfoPanel;
		[SerializeField] protected Transform rtInfoVisible;
		[SerializeField] protected Transform rtInfoHidden;

		[Header("Dish name animation")]
		[SerializeField] protected RectTransform rtNamePanel;
		[SerializeField] protected RectTransform rtNameVisible;
		[SerializeField] protected RectTransform rtNameHidden;

		[Header("Ribbon animation")]
		[SerializeField] private CanvasGroup cgRibbon;

		private readonly List<GameObject> spawnedLevelIcons = new List<GameObject>();
		private List<Recipe> allRecipes = new List<Recipe>();
		public ScreenGUIRecipesList Parent { get; set; }
		public Recipe Recipe { get; private set; }
		private bool canClickInTutorial = true;
		private bool canBuyInTutorial = true;
		public BuyRecipeButton BuyRecipeButton { get { return buyRecipeButton; } }

		public bool CanClickInTutorial {
			get { return canClickInTutorial; }
			set { canClickInTutorial = value; }
		}

		public bool CanBuyInTutorial {
			get { return canBuyInTutorial; }
			set {
				var oldValue = canBuyInTutorial;
				canBuyInTutorial = value;
				if ( oldValue != value ) {
					RefreshButton();
				}
			}
		}

		private Coroutine twnToggleInfo;
		private Coroutine twnToggleName;
		private Coroutine twnToggleRibbon;

		private Image pinRecipeImage;
		private bool languageChanged;
		private bool isHoverShown;

		public void OnPointerEnter( PointerEventData eventData ) {
			if ( bgSwitcher != null ) {
				bgSwitcher.SetSelected(true);
			}

			if ( !isHoverShown ) {
				ToggleHoverAnimation(true);
			}
		}

		public void OnPointerExit( PointerEventData eventData ) {
			if ( bgSwitcher != null ) {
				bgSwitcher.SetSelected(false);
			}

			if ( isHoverShown ) {
				ToggleHoverAnimation(false);
			}
		}

		public void SetData( Recipe r, Action<Recipe, bool> action, Action<int> buyAction, Action<int> upgradeAction = null ) {
			Recipe = r;
			(nameText as AutoLocalizedText).text = "recipe_" + r.ID;

			if ( Game.CurrentClassicGameService.StandardTime.IsRecipeTimeConstrained == true ) {
				recipeTime.transform.parent.gameObject.SetActive(true);
				recipeTime.text = Recipe.TimeToMinuteString(Recipe.EstimatedTime);
			} else {
				recipeTime.transform.parent.gameObject.SetActive(false);
			}
			recipeIncome.text = Recipe.Profit.ToString();
			recipeCookies.text = Recipe.CookingPointsGained.ToString();
			recipeFame.text = Recipe.BaseFameGain.ToString();
			if ( r.image ) {
				dishImage.sprite = r.image;
				dishImage.gameObject.SetActive(true);
			} else {
				dishImage.gameObject.SetActive(false);
			}
			buyRecipeButton.Init(r, this, buyAction, upgradeAction);
			buyRecipeButton.OnUpgrade -= BuyRecipeButtonOnOnUpgrade;
			buyRecipeButton.OnUpgrade += BuyRecipeButtonOnOnUpgrade;

			Action = action;
			if ( r.UpgradeTier > 1 || r.IsUpgradable() || IsBasicAndAlreadyUpgraded(r) ) {
				levelsGrid.gameObject.SetActive(true);
				foreach ( GameObject n in spawnedLevelIcons ) {
					UnityEngine.Object.Destroy(n);
				}
				spawnedLevelIcons.Clear();
				Recipe meta = r;
				while ( meta.IsUpgradable() ) {
					meta = TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(meta.UpgradeID);
				}

				int n2 = meta.UpgradeTier;
				for ( int i = 1; i <= n2; i++ ) {
					spawnedLevelIcons.Add(UnityEngine.Object.Instantiate<GameObject>((i <= r.UpgradeTier) ? goldLevelIcon : greyLevelIcon, levelsGrid));
				}
			} else {
				levelsGrid.gameObject.SetActive(false);
			}

			HandlePinningRecipeElements();
		}

		private bool IsBasicAndAlreadyUpgraded( Recipe recipe ) {
			var upgradedRecipe = TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(recipe.UpgradeID);
			if ( upgradedRecipe == null || Parent == null || Parent.CurrentRecipesView != ScreenGUIRecipesList.RecipesViewTypes.OwnedRecipes) {
				return false;
			}

			return recipe.IsBaseTier && upgradedRecipe.IsKnownRecipe();
		}

		private void BuyRecipeButtonOnOnUpgrade( int recipeID ) {
			TryUnpinRecipe(out var success, recipeID);
		}

		public void RefreshButton() {
			buyRecipeButton.SetActiveButton();
		}


		public void Click() {
			if(!CanClickInTutorial)
				return;

			Action.Invoke(Recipe, false);
			GetComponentInChildren<SelectedDeselectedSpriteSwitcher>().Deselect();
		}

		public void ClickUpgradeInfo() {
			if(!CanClickInTutorial)
				return;

		    Action.Invoke(Recipe, true);
		}

		private IEnumerator ToogleHoverAnimation( float time, Vector3 wantedPosition, GameObject gO ) {
			yield return null;

			Vector3 startPos = gO.transform.localPosition;

            float timePassed = 0;
			while ( gO.transform.localPosition != wantedPosition ) {
				timePassed += Time.unscaledDeltaTime;
				timePassed = Mathf.Clamp(timePassed, 0, time);
				gO.transform.localPosition = Vector3.Lerp(startPos, wantedPosition, timePassed / time);
				yield return null;
			}
		}

		private IEnumerator ToogleFade( float time, float value, CanvasGroup gO ) {
			yield return null;
			float startingAlpha = gO.alpha;

			float timePassed = 0;
			while ( gO.alpha != value ) {
				timePassed += Time.unscaledDeltaTime;
				timePassed =  Mathf.Clamp(timePassed, 0, time);
				 
				gO.alpha = Mathf.Lerp(startingAlpha, value, timePassed / time);
				yield return null;
			}
		}

		public void ToggleHoverAnimation( bool on ) {
			isHoverShown = on;
			if ( twnToggleName != null ) {
				StopCoroutine(twnToggleName);
			}

			twnToggleName = StartCoroutine(
				ToogleHoverAnimation(toggleNameTime, on ? rtNameVisible.localPosition : rtNameHidden.localPosition, rtNamePanel.gameObject));

			if ( twnToggleInfo != null ) {
				StopCoroutine(twnToggleInfo);
			}

			twnToggleInfo = StartCoroutine(
				ToogleHoverAnimation(toggleInfoTime, on ? rtInfoVisible.localPosition : rtInfoHidden.localPosition, rtInfoPanel.gameObject));

			if ( twnToggleRibbon != null ) {
				StopCoroutine(twnToggleRibbon);
			}

			twnToggleRibbon = StartCoroutine(
				ToogleFade(toggleRibbonTime, on ? 1 : 0, cgRibbon));
		}


		public virtual void BasicBuyAction( int recipeID ) {
            this.gameObject.SetActive(false);
			if ( this.Parent != null ) {
				this.Parent.RefreshButtons();
			}
		}

		public virtual void BasicUpgradeAction( int recipeID ) {
            this.SetData(this.BuyRecipeButton.upgradedRecipe, (recipe, showUpgraded) => {
				this.Parent.parent.ShowRecipeInfo(recipe, showUpgraded);
            }, this.BasicBuyAction, this.BasicUpgradeAction);
		}


		private IEnumerator Start() {
			yield return null;

			rtNameHidden.transform.localPosition = new Vector3(0, -rtNamePanel.sizeDelta.y);
			rtNamePanel.localPosition = rtNameHidden.localPosition;
			rtInfoPanel.gameObject.SetActive(true);
			Localization.OnLanguageChange += OnChangeLanguage;

			SetPinRecipeObjectState();
		}

		protected virtual void SetPinRecipeObjectState() {
			bool isSignatureRecipe = !TemporalSingleton<RecipesManager>.Me.lockedRecipes.Contains(Recipe);
			togglePinRecipeObject.SetActive(isSignatureRecipe);
		}

		protected virtual void OnEnable() {
			SetButtonsToSwitchRecipes(false);

			rtNameHidden.transform.localPosition = new Vector3(0, -rtNamePanel.sizeDelta.y);
			rtInfoPanel.localPosition = rtInfoHidden.localPosition;

			rtNamePanel.localPosition = rtNameHidden.localPosition;
			cgRibbon.alpha = 0;

			ResetNamePanel();
            allRecipes = Game.Configurations.Common.Recipes.GetRecipesByContentID(Singleton<GameManager>.Me.CurrentContentIDs);

			if ( !Game.CurrentClassicGameService.MenuService.IsMenuSelectionUnlocked ) {
				return;
			}

			Game.Coroutines.StartWaitForPredicate(() => buyRecipeButton.recipe != null, TryActivateButtons);
		}

		protected virtual void OnDisable() {
			if ( twnToggleInfo != null ) {
				StopCoroutine(twnToggleInfo);
			}

			if ( twnToggleName != null ) {
				StopCoroutine(twnToggleName);
			}

			if ( twnToggleRibbon != null ) {
				StopCoroutine(twnToggleRibbon);
			}

			bgSwitcher.Deselect();
		}

		private void OnDestroy() {
			Localization.OnLanguageChange -= OnChangeLanguage;
			if ( !LanleTix.Extensions.IsNull(buyRecipeButton) ) {
				buyRecipeButton.OnUpgrade -= BuyRecipeButtonOnOnUpgrade;
			}
		}


		private void OnChangeLanguage( string newLang ) {
			languageChanged = true;
		}

		private void ResetNamePanel() {
			Game.Coroutines.StartWaitForNextFrame(() => {
				if ( rtNameHidden == null ) {
					return;
				}
				if ( rtNamePanel == null ) {
					return;
				}
				rtNameHidden.transform.localPosition = new Vector3(0, -rtNamePanel.sizeDelta.y);
				rtNamePanel.localPosition = rtNameHidden.localPosition;
				languageChanged = false;
			});
		}

		public void Highlight( bool on ) {
			tutorialHighlight.SetActive(on);
		}

		public void HighlightBuyButton( bool on ) {
			buyRecipeButton.Highlight(on);
		}

		public void TogglePinRecipeTemplateToTV() {
			TryUnpinRecipe(out var success);
			if ( success ) {
				return;
			}

			if ( GUIKitchen.Me != null ) {
				pinRecipeImage.sprite = unpin;
				GUINotificationsPanel.Me.NotifyRecipePinned(Recipe);
				TVUI.CreateRecipeTemplate(Recipe);
			}
		}

		private void TryUnpinRecipe( out bool success, int customRecipeID = -1 ) {
			int recipeID = customRecipeID < 0 ? Recipe.ID : customRecipeID;
			if ( TemporalSingleton<RecipesManager>.Me.pinnedRecipeTemplates.Contains(recipeID) ) {
				TemporalSingleton<RecipesManager>.Me.pinnedRecipeTemplates.Remove(recipeID);
				TVUI.RemoveOrder(TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(recipeID));
				pinRecipeImage.sprite = pin;
				success = true;
			} else {
				success = false;
			}
		}

		protected virtual void HandlePinningRecipeElements() {
			bool isSignatureRecipe = !TemporalSingleton<RecipesManager>.Me.lockedRecipes.Contains(Recipe);
			togglePinRecipeObject.SetActive(isSignatureRecipe);

			if ( pinRecipeImage == null ) {
				pinRecipeImage = togglePinRecipeObject.GetComponent<Image>();
			}
			
			if ( TemporalSingleton<RecipesManager>.Me.pinnedRecipeTemplates.Contains(Recipe.ID) ) {
				pinRecipeImage.sprite = unpin;
			} else {
				pinRecipeImage.sprite = pin;
			}
		}

		public void RequestDowngradedVersion() {
			ChangeRecipeVersion(x => x.UpgradeID == Recipe.ID, () => GetMostUpgradedRecipeVersion(Recipe));
		}

		public void RequestUpgradedVersion() {
			ChangeRecipeVersion(x => x.ID == Recipe.UpgradeID, () => GetMostDowngradedRecipeVersion(Recipe));
		}

		private void ChangeRecipeVersion( Func<Recipe, bool> recipeVersionCondition, Func<Recipe> fallBack ) {
			Recipe recipe = null;
			Recipe selectedVersion = allRecipes.FirstOrDefault(recipeVersionCondition);
			MenuItemsManager menuItemsManager = Game.Services.GetService<ClassicGameService>().MenuService.MenuItemsManager;
            if ( selectedVersion != null && Recipe.ID != -1 && menuItemsManager.AvailableRecipes.Contains(selectedVersion.ID) ) {
				recipe = selectedVersion;
			} else {
                recipe = (fallBack != null ? fallBack() : null);
			}

			SetData(recipe, (meta, showUpgraded) => {
				Parent.parent.ShowRecipeInfo(meta, showUpgraded);
			}, BasicBuyAction, BasicUpgradeAction);

			ResetNamePanel();
		}

		private Recipe GetMostUpgradedRecipeVersion( Recipe sourceRecipe ) {
			Recipe upgradedRecipe = allRecipes.FirstOrDefault(x => x.ID == sourceRecipe.UpgradeID);
			if ( upgradedRecipe != null && upgradedRecipe.IsKnownRecipe() ) {
				return GetMostUpgradedRecipeVersion(upgradedRecipe);
			}

            return sourceRecipe;
		}

		private Recipe GetMostDowngradedRecipeVersion( Recipe sourceRecipe ) {
			Recipe downgradedRecipe = allRecipes.FirstOrDefault(x => x.UpgradeID == sourceRecipe.ID);
			if ( downgradedRecipe != null ) {
				return GetMostDowngradedRecipeVersion(downgradedRecipe);
			}
			return sourceRecipe;
		}

		private void SetButtonsToSwitchRecipes( bool isActive ) {
			leftArrow.gameObject.SetActive(isActive);
			rightArrow.gameObject.SetActive(isActive);
		}

		private void TryActivateButtons() {
            if (buyRecipeButton.recipe.IsBaseTier &&( buyRecipeButton.upgradedRecipe == null || !buyRecipeButton.upgradedRecipe.IsKnownRecipe()) ||
			    Parent.CurrentRecipesView == ScreenGUIRecipesList.RecipesViewTypes.CustomMenuRecipes) {
				return;
		    }

			SetButtonsToSwitchRecipes(true);
		}

#if !UNITY_CONSOLE
		private void Update() {
			if ( !isHoverShown ) {
				return;
			}

			if ( Game.Input.UITabs.GetButtonDown((AxisRange) UIAction.DowngradeDishInfo) ) {
				RequestDowngradedVersion();
			} else if ( Game.Input.UITabs.GetButtonDown((AxisRange) UIAction.UpgradeDishInfo) ) {
				RequestUpgradedVersion();
			}
		}
#endif
	}
}
