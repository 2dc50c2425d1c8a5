/*
 * Shows a hover for one bemar: a header, the product or sauce it holds with current and maximum
 * weight, and, for a sauce, a foldable list of ingredient rows. Show subscribes to the fold's
 * Refreshing event, stores the bemar, frees pooled rows, fills header info and ingredient rows,
 * and then sets which panels are visible. Hide frees the rows and removes the subscription.
 * Ingredient quantities are scaled to how much sauce the bemar still holds. Update scrolls, hides
 * the hover once no bemar is set, and reads fold input only for sauce bemars.
 */
using CS.GUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Pizza.GUI.Hovers
{
  public class BemarHover : GUIObjectHover
  {
    [SerializeField] private AutoLocalizedTextMeshProUGUI headerText;
    [SerializeField] private AutoLocalizedTextMeshProUGUI productOrSauceText;
    [SerializeField] private Image headerIcon;
    [SerializeField] private Image productOrSauceImage;
    [SerializeField] private CustomColoredProduct customIcon;
    [SerializeField] private TMP_Text bemarCurrentQuantityText;
    [SerializeField] private TMP_Text bemarMaxQuantityText;
    [SerializeField] private GUIHoverWindowElement productPrefab;
    [SerializeField] private RectTransform contentTransform;
    [SerializeField] private Scrollbar scrollbar;
    [SerializeField] private float scrollSpeed = 10f;
    [SerializeField] private Image headerShadow;
    [SerializeField] private Image contentBackground;
    [SerializeField] private GameObject productContent;
    [SerializeField] private GameObject windowContent;
    [SerializeField] private GameObject tooglePanel;
    [SerializeField] private HoverFold fold;

    private List<GUIHoverWindowElement> spawnedProducts = new List<GUIHoverWindowElement>();
    /// <summary>
    /// The bemar being shown. Update hides the hover while it is null.
    /// </summary>
    private BemarBase HoveredBemar;

    private GUIHoverWindowElement FreeRow
    {
      get
      {
        // Reuses the first free row. A new instance is added only when every pooled row is taken.
        var row = spawnedProducts.FirstOrDefault(x => x.IsFree);
        if (row != null)
          return row;

        row = Instantiate(productPrefab);
        spawnedProducts.Add(row);
        row.transform.SetParent(contentTransform, false);
        return row;
      }
    }

    /// <summary>
    /// Builds a new list on each access, holding the rows currently in use.
    /// </summary>
    private List<GUIHoverWindowElement> visibleProducts => spawnedProducts.Where(x => !x.IsFree).ToList();

    protected override void Update()
    {
      base.Update();

      if (scrollbar.isActiveAndEnabled)
        FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed, false, true);

      if (HoveredBemar == null)
      {
        Hide();
        return;
      }
      
      // Only sauce bemars get ingredient rows, so fold input and its hint are skipped for all
      // other bemars.
      if (HoveredBemar.BemarContains.PizzaSauceStats != null)
      {
        var label = fold.Fold ? "DLC_Pizza_hover_show_less" : "DLC_Pizza_hover_show_more";
        HandleHoverContentInput(fold.ChangeFold);
        Game.Input.ChangePickMode.ShowUIHint(label);
      }
    }

    private void UpdateBemarInfo(BemarBase bemar)
    {
      headerText.text = $"dummy_{bemar.id}";
      Sprite bemarSprite = null;
      Sprite bemarMaterialSprite = null;
      PresentationUtils.GetIcon(bemar, out bemarSprite, out bemarMaterialSprite);
      headerIcon.sprite = bemarSprite;

      // The sauce branch returns early. A bemar that neither holds sauce nor is non-empty sets
      // none of the product or quantity texts, so they keep earlier values while Show hides
      // windowContent.
      if (bemar.BemarContains.PizzaSauceStats != null)
      {
        PizzaRecipeBase sauceRecipe = Game.Services.GetService<PizzaService>().RecipesManager.GetRecipe(PizzaRecipeType.SauceRecipe, bemar.BemarContains.PizzaSauceStats.RecipeID);
        // A known recipe supplies the icon. Otherwise the custom icon is shown, tinted with the
        // sauce's color.
        if (sauceRecipe != null)
        {
          customIcon.SetActive(false);
          productOrSauceImage.sprite = sauceRecipe.RecipeIcon;
        }
        else
        {
          customIcon.SetActive(true);
          customIcon.SetColor(bemar.BemarContains.PizzaSauceStats.GetColor());
        }
        productOrSauceText.text = bemar.BemarContains.PizzaSauceStats.LocalizationKey;
        bemarCurrentQuantityText.text = PresentationUtils.GetProductCountString(bemar.BemarContains.CurrentGramsWeight, true, false, "", true);
        bemarMaxQuantityText.text = PresentationUtils.GetProductCountString(bemar.BemarContains.CurrentContainsMaximumGramsWeight, true, false, "", true);
        return;
      }
      else if (!bemar.BemarContains.IsEmpty)
      {
        customIcon.SetActive(false);
        productOrSauceImage.gameObject.SetActive(true);
        productOrSauceText.text = $"product_{bemar.BemarContains.CurrentContainsIDToCreate}";
        ProductGroup productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(bemar.BemarContains.CurrentContainsID);
        // Without a product group, the image and both quantity texts are left unchanged.
        if (productGroup != null)
        {
          productOrSauceImage.sprite = productGroup.icon;
          bemarCurrentQuantityText.text = PresentationUtils.GetProductCountString(productGroup, bemar.BemarContains.CurrentGramsWeight, "", true);
          bemarMaxQuantityText.text = PresentationUtils.GetProductCountString(productGroup, bemar.BemarContains.CurrentContainsMaximumGramsWeight, "", true);
        }
      }
    }

    public void Show(BemarBase bemar)
    {
      // Each Show adds the handler, and each Hide removes one.
      fold.Refreshing += Fold_Refreshing;
      gameObject.SetActive(true);
      HoveredBemar = bemar;
      ClearWindow();
      UpdateBemarInfo(bemar);
      PrepareProductsToShow(bemar);
      fold.Refresh();
      // windowContent is shown for non-empty bemars, and the toggle panel only for a sauce bemar
      // with at least one row. The header shadow appears when no rows are in use.
      windowContent.SetActive(!bemar.BemarContains.IsEmpty);
      tooglePanel.SetActive(HoveredBemar.BemarContains.PizzaSauceStats != null && visibleProducts.Count > 0);
      headerShadow.gameObject.SetActive(visibleProducts.Count == 0);

      // The ingredient list is shown only for a non-empty sauce bemar.
      productContent.SetActive(!bemar.BemarContains.IsEmpty && HoveredBemar.BemarContains.PizzaSauceStats != null);

      RefreshShowIngredeints(true);
    }

    private void Fold_Refreshing()
    {
      RefreshShowIngredeints(false);
    }

    /// <summary>
    /// atShwo is true from Show, where rows were just prepared. It is false from the fold refresh,
    /// where an open fold rebuilds the rows. A closed fold deactivates every row in either case.
    /// </summary>
    private void RefreshShowIngredeints(bool atShwo)
    {
      if (fold.Fold)
      {
        if (!atShwo)
        {
          ClearWindow();
          PrepareProductsToShow(HoveredBemar);
        }
      }
      else
      {
        foreach (GUIHoverWindowElement product in spawnedProducts)
          product.gameObject.SetActive(false);
      }
    }

    public override void Hide()
    {
      if (IsShown)
      {
        base.Hide();
        ClearWindow();
      }
      // Runs even when not shown, so the handler is also removed by the Hide that Update calls on
      // every update while no bemar is set.
      fold.Refreshing -= Fold_Refreshing;
    }

    private void ClearWindow()
    {
      foreach (GUIHoverWindowElement product in spawnedProducts)
        product.IsFree = true;
    }

    private void PrepareProductsToShow(BemarBase bemar)
    {
      // Bemars without sauce stats get no ingredient rows.
      if (bemar.BemarContains.PizzaSauceStats != null)
      {
        var pairs = bemar.BemarContains.PizzaSauceStats.Ingredients;
        float fullBemarQuantity = bemar.BemarContains.PizzaSauceStats.Quantity;

        foreach (KeyValuePair<int, float> pair in pairs)
        {
          int productID = pair.Key;
          ProductGroup productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(productID);
          // Each ingredient's share of the sauce's full Quantity is applied to the current weight
          // and rounded. For example, 30 of 120 with 200 g left gives 30 / 120 * 200 = 50.
          float quantity = Mathf.Round(pair.Value / fullBemarQuantity * bemar.BemarContains.CurrentGramsWeight);
          PrepareRow(productGroup, quantity);
        }
      }
    }

    private void PrepareRow(ProductGroup productGroup, float quantity)
    {
      var newRow = FreeRow;
      newRow.IsFree = false;
      newRow.Count = quantity;
      newRow.Fill(productGroup);
    }
  }

  /// <summary>
  /// A serialized helper that pairs a standard icon with a custom icon whose image can be tinted or
  /// given a sprite.
  /// </summary>
  [Serializable]
  public class CustomColoredProduct
  {
    [SerializeField] private Image targetImage;
    [SerializeField] private GameObject standardIcon;
    [SerializeField] private GameObject customIcon;

    public void SetActive(bool active, bool toggleStandardIcon = true)
    {
      // By default the standard icon is set to the opposite of the custom one. Passing false
      // leaves the standard icon untouched.
      if(toggleStandardIcon)
        standardIcon.SetActive(!active);

      customIcon.SetActive(active);
    }

    public void SetColor(Color color)
    {
      targetImage.color = color;
    }

    public void SetIcon(Sprite sprite)
    {
      targetImage.sprite = sprite;
    }
  }
}
