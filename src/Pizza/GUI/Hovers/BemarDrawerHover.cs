/*
 * Builds a hover window that lists what each bemar inserted into a frame's drawer holds, one row
 * per bemar, along with preset indicators for that drawer. Show stores the frame and moves the
 * subscription to that frame's VirtualDrawer.UpdateDrawerSpawnPoints event. It then frees every
 * pooled row, refills rows from the frame's spawn points and recolors the indicators. That event
 * runs Show again through UpdateHover. Rows are pooled: ClearWindow frees them all, and FreeRow
 * returns the first free one or creates one. Update drives scrolling and the fold toggle, and
 * hides the window once no frame is set.
 */
using CS.GUI;
using Pizza.Decoration;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Pizza.GUI.Hovers
{
  public class BemarDrawerHover : GUIObjectHover
  {
    [SerializeField] private RectTransform contentTransform;
    [SerializeField] private Scrollbar scrollbar;
    [SerializeField] private float scrollSpeed = 10f;
    [SerializeField] private GUIBemarHoverWindowElement bemarPrefab;
    [SerializeField] private HoverFold fold;
    [SerializeField] private GameObject productContent;
    [SerializeField] private GameObject tooglePanel;
    [SerializeField] private Image[] presetIndicators;

    private BemarsFrame bemarsFrame;
    /// <summary>
    /// Pooled rows. They are not destroyed here; they are only marked free and reused.
    /// </summary>
    private List<GUIBemarHoverWindowElement> bemarWindowElements = new List<GUIBemarHoverWindowElement>();
    private static readonly Color ACTIVE_DRAWER_PRESET_COLOR = new Color(0.83f, 0.64f, 0.34f);
    private static readonly Color DISABLED_DRAWER_PRESET_COLOR = new Color(0.37f, 0.33f, 0.30f);
    /// <summary>
    /// Spawn points of the current frame whose spawn is non-null. PrepareBemarsToShow rebuilds this
    /// array on each call.
    /// </summary>
    private DrawerSpawnPoint[] bemarSpawnPoints;
    private List<BemarBase> insertedBemars = new List<BemarBase>();
    /// <summary>
    /// The frame whose drawer event currently calls UpdateHover. It is kept apart from bemarsFrame
    /// so the handler can be removed from the old frame when Show switches frames.
    /// </summary>
    private BemarsFrame subscribedFrame;

    private GUIBemarHoverWindowElement FreeRow
    {
      get
      {
        // Reuses the first row marked free. A new prefab instance is made only when all rows are
        // in use, so the pool grows to the largest number of bemars shown at once.
        var row = bemarWindowElements.FirstOrDefault(x => x.IsFree);
        if (row.IsNotNull())
          return row;

        row = Instantiate(bemarPrefab);
        bemarWindowElements.Add(row);
        // Parenting with worldPositionStays false keeps the prefab's local layout inside the
        // scrolled content.
        row.transform.SetParent(contentTransform, false);
        return row;
      }
    }

    protected virtual void Start()
    {
      fold.Refreshing += Fold_Refreshing;
      // Before any Show, bemarsFrame and subscribedFrame are both null. SubscribeToFrame therefore
      // returns at its ReferenceEquals check without dereferencing a frame.
      SubscribeToFrame(bemarsFrame);
    }

    protected override void Update()
    {
      base.Update();

      if (scrollbar.isActiveAndEnabled)
        FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed, false, true);

      // With no frame, the hover hides itself on every update and skips the fold input below.
      if (bemarsFrame.IsNull())
      {
        Hide();
        return;
      }

      HandleHoverContentInput(fold.ChangeFold);
      // The hint offers to show less while Fold is true (rows listed) and to show more while it is
      // false.
      var label = fold.Fold ? "DLC_Pizza_hover_show_less" : "DLC_Pizza_hover_show_more";
      Game.Input.ChangePickMode.ShowUIHint(label);
    }

    protected virtual void OnDestroy()
    {
      fold.Refreshing -= Fold_Refreshing;
      // Removes the drawer handler so that a frame outliving this hover does not call back into
      // it.
      if (!(subscribedFrame is null))
        subscribedFrame.VirtualDrawer.UpdateDrawerSpawnPoints -= UpdateHover;
    }

    private void SubscribeToFrame(BemarsFrame frame)
    {
      // The same frame, or null while nothing is subscribed, means no change. This stops the
      // handler being added twice to one event.
      if (ReferenceEquals(subscribedFrame, frame))
        return;
      if (!(subscribedFrame is null))
        subscribedFrame.VirtualDrawer.UpdateDrawerSpawnPoints -= UpdateHover;
      frame.VirtualDrawer.UpdateDrawerSpawnPoints += UpdateHover;
      subscribedFrame = frame;
    }

    /// <summary>
    /// Runs when the drawer's spawn points change and redraws the whole window for the stored
    /// frame.
    /// </summary>
    private void UpdateHover()
    {
      UpdatePresetIndicators();
      Show(bemarsFrame);
    }

    private void UpdatePresetIndicators()
    {
      // Every indicator is dimmed first so that only the one at CurrentPresetID stays lit. For
      // example, with three indicators and preset 1, indicators 0 and 2 are dimmed and 1 is
      // highlighted. CurrentPresetID must be a valid index into presetIndicators.
      for (int i = 0; i < presetIndicators.Length; i++)
        presetIndicators[i].color = DISABLED_DRAWER_PRESET_COLOR;

      presetIndicators[bemarsFrame.VirtualDrawer.CurrentPresetID].color = ACTIVE_DRAWER_PRESET_COLOR;
    }

    private void Fold_Refreshing()
    {
      RefreshShownBemars(false);
    }

    /// <summary>
    /// shouldShow is true when called from Show, where rows were just filled, so an open fold keeps
    /// them. From the fold's refresh it is false, and the rows are rebuilt. A closed fold
    /// deactivates every row in either case.
    /// </summary>
    private void RefreshShownBemars(bool shouldShow)
    {
      if (fold.Fold)
      {
        if (!shouldShow)
        {
          ClearWindow();
          PrepareBemarsToShow(bemarsFrame);
        }
      }
      else
      {
        foreach (var bemar in bemarWindowElements)
          bemar.gameObject.SetActive(false);
      }
    }

    public void Show(BemarsFrame bemarFrame)
    {
      // While the decoration flow manager reports running, nothing changes and the frame is not
      // stored.
      if (Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>().IsRunning == true)
        return;

      gameObject.SetActive(true);
      bemarsFrame = bemarFrame;
      SubscribeToFrame(bemarFrame);
      // Rows must be freed before PrepareBemarsToShow so that FreeRow reuses them instead of
      // instantiating more.
      ClearWindow();
      PrepareBemarsToShow(bemarFrame);
      UpdatePresetIndicators();
      fold.Refresh();
      // With no inserted bemars, the toggle panel and product list are both hidden.
      tooglePanel.SetActive(insertedBemars.Count > 0);
      productContent.SetActive(insertedBemars.Count > 0);
      RefreshShownBemars(true);
    }

    private void PrepareBemarsToShow(BemarsFrame bemarFrame)
    {
      insertedBemars.Clear();
      // Spawn points without a spawn are dropped. If none remain, insertedBemars stays empty from
      // the Clear above.
      bemarSpawnPoints = bemarFrame.SpawnPoints.Where(x => x.spawn != null).ToArray();

      if (bemarSpawnPoints.Length == 0) return;

      foreach (DrawerSpawnPoint drawerSpawnPoint in bemarSpawnPoints)
        if(drawerSpawnPoint.spawn is BemarBase bemarBase)
          insertedBemars.Add(bemarBase);

      foreach (BemarBase insertedBemar in insertedBemars)
      {
        // A bemar with a null BemarContains gets no row.
        if (insertedBemar.BemarContains.IsNull())
          continue;

        GUIBemarHoverWindowElement newRow = FreeRow;
        newRow.IsFree = false;

        // Sauce stats are checked before IsEmpty, so a bemar with sauce stats always gets a sauce
        // row.
        if (insertedBemar.BemarContains.PizzaSauceStats.IsNotNull())
          ProcessBemarWithSauce(newRow, insertedBemar);
        else if (insertedBemar.IsEmpty)
          ProcessEmptyBemar(newRow);
        else
          ProcessBemar(newRow, insertedBemar);
      }
    }

    /// <summary>
    /// Each row taken from the pool is marked as used before any handler fills it.
    /// </summary>
    private void ProcessBemar(GUIBemarHoverWindowElement newRow, BemarBase insertedBemar)
    {
      if (!newRow.Icon.gameObject.activeSelf)
        newRow.Icon.gameObject.SetActive(true);

      if (newRow.CustomSauceIconParent.activeSelf)
        newRow.CustomSauceIconParent.SetActive(false);

      if (!newRow.ProductCount.gameObject.activeSelf)
        newRow.ProductCount.gameObject.SetActive(true);

      int containsId = insertedBemar.BemarContains.CurrentContainsIDToCreate;
      ProductGroup productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(containsId);
      // The gram weight is rounded to a whole number before it becomes the row count; for example,
      // 152.6 becomes 153.
      float quantity = Mathf.Round(insertedBemar.BemarContains.CurrentGramsWeight);
      PrepareRow(newRow, productGroup, quantity);
    }

    private void ProcessEmptyBemar(GUIBemarHoverWindowElement newRow)
    {
      if (!newRow.Icon.gameObject.activeSelf)
        newRow.Icon.gameObject.SetActive(true);

      if (newRow.CustomSauceIconParent.activeSelf)
        newRow.CustomSauceIconParent.SetActive(false);

      // An empty bemar shows the empty sprite and a localized label, hides the count, and is
      // filled with no product group.
      newRow.SetEmptyIconSprite();
      newRow.ProductName.text = Localization.Get("DLC_Pizza_empty_bemar");

      if (newRow.ProductCount.gameObject.activeSelf)
        newRow.ProductCount.gameObject.SetActive(false);

      newRow.Fill(null);
    }

    private void ProcessBemarWithSauce(GUIBemarHoverWindowElement newRow, BemarBase insertedBemar)
    {
      PizzaRecipeBase sauceRecipe = Game.Services.GetService<PizzaService>().RecipesManager.GetRecipe(PizzaRecipeType.SauceRecipe, insertedBemar.BemarContains.PizzaSauceStats.RecipeID);

      if (!newRow.ProductCount.gameObject.activeSelf)
        newRow.ProductCount.gameObject.SetActive(true);

      // With no matching sauce recipe, the standard icon is swapped for the custom sauce icon.
      // That icon is tinted with the sauce's color, and the name comes from the sauce's
      // localization key.
      if (sauceRecipe == null)
      {
        newRow.Icon.gameObject.SetActive(false);
        newRow.CustomSauceIconParent.SetActive(true);
        newRow.SetIconColor(insertedBemar.BemarContains.PizzaSauceStats.GetColor());
        newRow.ProductName.text = Localization.Get(insertedBemar.BemarContains.PizzaSauceStats.LocalizationKey);
        newRow.ProductCount.text = PresentationUtils.GetProductCountString(insertedBemar.BemarContains.CurrentGramsWeight, true, false, "", true);
        newRow.Fill(null);
        return;
      }
      else
      {
        if (!newRow.Icon.gameObject.activeSelf)
          newRow.Icon.gameObject.SetActive(true);
        newRow.Icon.sprite = sauceRecipe.RecipeIcon;
        newRow.ProductName.text = sauceRecipe.RecipeName;
      }

      newRow.ProductCount.text = PresentationUtils.GetProductCountString(insertedBemar.BemarContains.CurrentGramsWeight, true, false, "", true);
      newRow.Fill(null);
    }

    /// <summary>
    /// Takes the base row type, so only the shared IsFree, Count and Fill members are used here.
    /// </summary>
    private void PrepareRow(GUIHoverWindowElement newRow, ProductGroup productGroup, float quantity)
    {
      newRow.IsFree = false;
      newRow.Count = quantity;
      newRow.Fill(productGroup);
    }

    private void ClearWindow()
    {
      // Rows are only marked free here, not deactivated.
      foreach (GUIBemarHoverWindowElement product in bemarWindowElements)
        product.IsFree = true;
    }

    public override void Hide()
    {
      // The base hide runs only while shown, so the repeated Hide calls from Update while no frame
      // is set do nothing more.
      if (IsShown)
        base.Hide();
    }
  }
}
