/*
 * Phone app page showing one recipe: icon, name, numbered step rows, locked or buyable state, an
 * ingredients panel and a pin toggle. SetData looks up the recipe by ID, feeds the ingredients
 * panel, refreshes the lock state and pin icon, then fills a pool of step rows. The pool spawns
 * rows only when more are needed and hides the leftovers. A language change rebuilds at once if
 * the page is active; otherwise it sets a flag that OnShowView consumes. OnShowView also switches
 * between a layout with the pinned recipe panel and the normal layout, depending on whether any
 * generic window is open.
 */
using WI;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Baking.GUI.PhoneUI.Bakedex
{
  [AddComponentMenu("UI C&C Recipe Details View")]
  public class RecipeDetailsView : MobileAppView
  {
    protected override bool LockScrollOnShow
    {
      get
      {
        // True when nothing is pinned, and also when there is no PhoneController instance, since
        // the null-conditional then yields null.
        return PhoneController.Me?.PinnedElement == null;
      }
    }
    [SerializeField] private Image cakeIcon;
    [SerializeField] private AutoLocalizedTextMeshProUGUI cakeDescription;
    [SerializeField] private FormattedHashTagsArea cakeTags;

    [SerializeField] private GameObject RecipeComponentPrefab;
    [SerializeField] private Transform ComponentsParent;
    [SerializeField] private Button ingredientsButton;
    [SerializeField] private RecipesIngredientsView ingredientsFilter;

    [SerializeField] private GameObject WhenRecipeUnlocked;
    [SerializeField] private GameObject WhenRecipeLocked;
    [SerializeField] private Scrollbar scrollbar;
    [SerializeField] private Button buyButton;
    [SerializeField] private TextMeshProUGUI recipeCost;
    [SerializeField] private TextMeshProUGUI playerBakePoints;

    [SerializeField] private GameObject recipeUnpinIcon;
    [SerializeField] private GameObject pinnedRecipePanel;
    [SerializeField] private AutoLocalizedText pinnedRecipeName;

    /// <summary>
    /// Kept so BuyRecipe, the lock refresh and the language refresh can act on the recipe last
    /// shown.
    /// </summary>
    private int currentRecipeID;

    /// <summary>
    /// Pool of step rows, reused across recipes; it only grows, and rows beyond the current
    /// recipe's step count are hidden.
    /// </summary>
    private List<RecipeComponentInfo> spawnedElements = new List<RecipeComponentInfo>();

    /// <summary>
    /// Set when the language changes while the page is inactive, so OnShowView rebuilds the text on
    /// the next show.
    /// </summary>
    private bool setDataAfterLanguageChanged;

    private CakeRecipe targetRecipe;

    private void Awake()
    {
      ingredientsButton.onClick.AddListener(TriggerIngredients);
      buyButton.onClick.AddListener(BuyRecipe);
      Localization.OnLanguageChange += OnLanguageChange;
    }

    private void OnDestroy()
    {
      Localization.OnLanguageChange -= OnLanguageChange;
    }

    private void BuyRecipe()
    {
      // If the service is missing, the check falls back to false and nothing happens; otherwise
      // the recipe is unlocked only when enough bake points are available.
      if (Game.Services.GetService<BakingService>()?.ContentUnlock.HasEnoughBakePointsToUnlock(ContentUnlockType.Recipe, currentRecipeID) ?? false)
      {
        Game.Services.GetService<BakingService>().ContentUnlock.UnlockForBakePoints(ContentUnlockType.Recipe, currentRecipeID);
        // Refreshes the locked and unlocked panels so the buy section disappears right after a
        // purchase.
        TriggerContentLock(currentRecipeID);
      }
    }

    public void TriggerIngredients()
    {
      // Chooses between Hide and Show by whether the ingredients view's own object is currently
      // active.
      if (ingredientsFilter.gameObject.activeSelf)
      {
        ingredientsFilter.Hide();
      }
      else
      {
        ingredientsFilter.Show();
      }
    }

    private void TriggerContentLock(int recipeID)
    {
      bool recipeUnlocked = Game.Services.GetService<BakingService>().ContentUnlock.IsUnlocked(ContentUnlockType.Recipe, recipeID);
      WhenRecipeUnlocked.SetActive(recipeUnlocked);
      WhenRecipeLocked.SetActive(!recipeUnlocked);
      // Bake points and recipe cost are written only when the recipe is still locked, since only
      // the locked panel shows them.
      if (!recipeUnlocked)
      {
        playerBakePoints.text = PlayerStats.Me.cookingPoints.ToString();
        recipeCost.text = Game.Configurations.Baking.ContentUnlock.GetContentUnlockBakePoints(ContentUnlockType.Recipe, recipeID).ToString();
      }
    }

    public void SetData(int recipeID)
    {
      // Cleared because this call refreshes everything a language change would.
      setDataAfterLanguageChanged = false;
      currentRecipeID = recipeID;
      // First throws if no configured recipe has this ID, so callers must pass an existing recipe
      // ID.
      targetRecipe = Game.Configurations.Baking.Recipes.AllRecipes.First(recipe => recipe.ID == recipeID);
      ingredientsFilter.SetData(targetRecipe.GetDistinctIngredientsIDs());

      cakeDescription.text = targetRecipe.RecipeName;
      cakeIcon.sprite = targetRecipe.image;
      TriggerContentLock(recipeID);
      UpdatePinIcon();

      // Counts rows across all components. For components with 2 and 3 description lines it
      // reaches 5 rows, displayed as 1, 2 then 1, 2, 3, because each row shows i + 1, and only
      // each component's first row shows the component name.
      int componentNumber = 0;
      foreach (var component in targetRecipe.Components)
      {
        List<string> actionDescription = component.data.GetDescription();
        for (int i = 0; i < actionDescription.Count; i++)
        {
          componentNumber++;
          // Spawns a new row only when the pool is shorter than the rows needed so far.
          if (spawnedElements.Count < componentNumber)
          {
            SpawnTemplateElement();
          }
          int actualIndex = componentNumber - 1;
          spawnedElements[actualIndex].gameObject.SetActive(true);
          spawnedElements[actualIndex].SetData(actionDescription[i], i + 1,
            i == 0 ? component.ComponentLocID : "");
        }
      }

      // Hides pooled rows left over from a recipe with more steps.
      for (int i = componentNumber; i < spawnedElements.Count; i++)
      {
        spawnedElements[i].gameObject.SetActive(false);
      }
    }

    private void SpawnTemplateElement()
    {
      // The prefab must carry a RecipeComponentInfo, since that component is what the pool stores.
      var spawnedElementObject = Object.Instantiate(RecipeComponentPrefab, ComponentsParent);
      RecipeComponentInfo newElement = spawnedElementObject.GetComponent<RecipeComponentInfo>();
      spawnedElements.Add(newElement);
    }

    protected override void OnShowView()
    {
      base.OnShowView();

      // With no generic window open, shows the pinned recipe panel, moves the movable content to a
      // y of 546, shrinks its height by 346, hides the static content and labels the panel from
      // the pinned element's ID.
      if (!GUIGenericWindow.AnyWindowActive)
      {
        pinnedRecipePanel.SetActive(true);
        MovableContent.anchoredPosition = new Vector2(MovableContent.anchoredPosition.x, 546);
        MovableContent.sizeDelta = new Vector2(0, -346);
        StaticContent.gameObject.SetActive(false);
        pinnedRecipeName.text = CakeRecipe.prefix + PhoneController.Me.PinnedElement.ID;
      }
      else
      {
        // With a generic window open, restores the normal layout with static content and the
        // movable content at its default position and size.
        pinnedRecipePanel.SetActive(false);
        StaticContent.gameObject.SetActive(true);
        MovableContent.anchoredPosition = new Vector2(MovableContent.anchoredPosition.x, 0f);
        MovableContent.sizeDelta = new Vector2(0f, 0f);
      }

      if (LanleTix.Extensions.IsNotNull(PhoneController.Me))
      {
        // The cake icon is hidden while the phone shows only its top bar.
        bool cakeIsOk = PhoneController.Me.State != PhoneController.PhoneState.OnlyTopBar;
        cakeIcon.gameObject.SetActive(cakeIsOk);
      }

      // Applies a language change that arrived while the page was hidden.
      if (setDataAfterLanguageChanged)
      {
        SetData(currentRecipeID);
      }
    }

    public void PinRecipeAction()
    {
      // Toggles the pin by reference: if this recipe is already pinned it is unpinned, otherwise
      // it replaces whatever was pinned.
      if (PhoneController.Me.PinnedElement == targetRecipe)
      {
        PhoneController.Me.UnpinCurrentElement();
      }
      else
      {
        PhoneController.Me.PinElement(targetRecipe);
      }
      UpdatePinIcon();
    }

    private void UpdatePinIcon()
    {
      // The unpin icon is active whenever the pinned element is not this recipe.
      recipeUnpinIcon.gameObject.SetActive(PhoneController.Me.PinnedElement != targetRecipe);
    }

    private void Update()
    {
      // No scrolling input is handled unless the phone is marked scrollable.
      if (!Game.Input.PhoneScrollable)
      {
        return;
      }
      if (!GUIGenericWindow.AnyWindowActive)
      {
        // With no window open, scrolling is driven only while the scrollbar is active and enabled;
        // with a window open it is driven with the extra argument set to true.
        if (scrollbar.isActiveAndEnabled)
        {
          FakeCanvasPointer.ControlVerticalScroll(scrollbar, 10);
        }
      }
      else
      {
        FakeCanvasPointer.ControlVerticalScroll(scrollbar, 10, true);
      }
    }

    private void OnLanguageChange(string language)
    {
      // Rebuilds at once only while active; otherwise the rebuild is deferred to OnShowView.
      if (this.Active)
      {
        SetData(currentRecipeID);
      }
      else
      {
        setDataAfterLanguageChanged = true;
      }
    }
  }
}
