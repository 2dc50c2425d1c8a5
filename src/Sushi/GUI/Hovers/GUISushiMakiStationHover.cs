/*
 * Shows the state of a rolling mat. If the maki spawn point holds any movable, it shows the rolled
 * maki; otherwise it shows the rice and nori section plus one row per ingredient slot with an
 * assigned part. Show binds a single mat and subscribes to MovableRegistered so the window
 * rebuilds when a maki appears, and Hide unsubscribes and clears the mat. Ingredient rows are
 * pooled: each Refresh frees them all, and rows are reused or instantiated from the prefab as
 * needed. While the scrollbar is active, Update forwards vertical scroll input to it.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using CS.GUI.Utils;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Sushi.GUI.Hovers
{
public class GUISushiMakiStationHover : GUIObjectHover
{
    [SerializeField]
    private GUISushiMakiStationHoverListElement listItemPrefab;

    [SerializeField]
    private RectTransform contentTransform;

    [SerializeField]
    private GameObject ingredientsFrame;

    [SerializeField]
    private GUISushiMakiStationHoverRiceAndNoriSection riceAndNoriSection;

    [SerializeField]
    private FitHeightToContentUpToSize heightFitter;

    [SerializeField]
    private Scrollbar scrollbar;
    
    [SerializeField]
    private float scrollSpeed = 10f;

    [SerializeField]
    private GUISushiMakiStationHoverListElement rolledMakiListElement;

    /// <summary>
    /// This pool only grows; rows are freed by deactivation and never destroyed here.
    /// </summary>
    private readonly List<GUISushiMakiStationHoverListElement> listElements = new List<GUISushiMakiStationHoverListElement>();

    /// <summary>
    /// Non-null from Show until Hide, and Refresh dereferences it. Show asserts it is null, so each
    /// Show needs a Hide in between.
    /// </summary>
    private RollingMat mat;

    protected override void Update()
    {
        base.Update();

        if (scrollbar.isActiveAndEnabled)
        {
            FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed);
        }
    }

    public void Show(RollingMat rollingMat)
    {
        Utils.Assert(mat == null);
        
        mat = rollingMat;
        mat.MakiSpawnPoint.MovableRegistered += OnMovableRegisteredToMakiSpawnPoint;

        gameObject.SetActive(true);
        Refresh();
    }

    public override void Hide()
    {
        if (IsShown)
        {
            if (mat != null)
            {
                /*
                 * This is because the same element is reused for the maki station, and we want it to update and refresh
                 * until it actually closes. The driving factor for this is the rice.
                 */
                mat.MakiSpawnPoint.MovableRegistered -= OnMovableRegisteredToMakiSpawnPoint;
                mat = null;
            }
            
            base.Hide();
        }
    }

    private void Refresh()
    {
        ClearWindow();

        // A rolled maki on the spawn point takes precedence over showing the mat's ingredients.
        if (mat.ContainsAnyRegisteredMovables())
        {
            SetupForContainsRolledMaki(mat);
        }
        else
        {
            SetupForNormalCase(mat);
        }

        // The height is fitted after the rows are set, then the view scrolls to the bottom.
        heightFitter.Fit();
        scrollbar.ScrollToBottom();
    }

    private void OnMovableRegisteredToMakiSpawnPoint(IMovable obj)
    {
        Refresh();
    }

    private void SetupForContainsRolledMaki(RollingMat rollingMat)
    {
        riceAndNoriSection.SetActive(false);
        ingredientsFrame.SetActive(false);

        // Expects the first movable on the spawn point to be a Maki; the cast throws
        // InvalidCastException otherwise.
        Maki rolledMaki = (Maki)rollingMat.MakiSpawnPoint.Movables.First();

        rolledMakiListElement.gameObject.SetActive(true);
        // The maki itself is passed as the product part, so its name key and tempura icon come
        // from it.
        rolledMakiListElement.FillProductInfo(TemporalSingleton<ProductsManager>.Me.GetProductGroup(rolledMaki.ID), rolledMaki);
    }

    private void SetupForNormalCase(RollingMat rollingMat)
    {
        riceAndNoriSection.SetActive(true);
        riceAndNoriSection.Setup(rollingMat);

        rolledMakiListElement.gameObject.SetActive(false);

        PrepareProductsToShow(rollingMat, out int numberRowsFilled);
        // The ingredients frame is shown only when at least one row was filled.
        ingredientsFrame.SetActive(numberRowsFilled > 0);
    }

    private void PrepareProductsToShow(RollingMat rollingMat, out int numberRowsFilled)
    {
        numberRowsFilled = 0;
        RollingMatContent content = rollingMat.GetActiveContent();

        // With no active content, zero rows are filled and the frame stays hidden.
        if (content == null)
        {
            return;
        }
        
        foreach (RollingMatProductSlot productSlot in content.ProductSlots)
        {
            if (productSlot.TryGetAssignedProductPart(out ProductPart productPart))
            {
                ProductGroup productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(productPart.stats.productID);
                // Row capacity is fixed at 4, so a slot with 2 parts reads like "(2/4)" and uses
                // the full colour only at 4.
                PrepareRow(productGroup, productSlot.AssignedProductsCount, 4, productPart);
                numberRowsFilled++;
            }
        }
    }

    private void PrepareRow(
        ProductGroup productGroup,
        int quantity,
        int numProductsPerRow,
        ProductPart productPart)
    {
        GetFreeRow().Fill(productGroup, quantity, numProductsPerRow, productPart);
    }

    private GUISushiMakiStationHoverListElement GetFreeRow()
    {
        // Reuses the first inactive row. Otherwise it instantiates a new one under
        // contentTransform, keeping local layout, and adds it to the pool.
        GUISushiMakiStationHoverListElement freeElement = listElements.Find(x => x.IsFree);

        if (freeElement != null)
        {
            return freeElement;
        }

        freeElement = Instantiate(listItemPrefab, contentTransform, false);
        listElements.Add(freeElement);

        return freeElement;
    }

    private void ClearWindow()
    {
        foreach (GUISushiMakiStationHoverListElement element in listElements)
        {
            element.IsFree = true;
        }

        ingredientsFrame.SetActive(false);
    }
}
}
