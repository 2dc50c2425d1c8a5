/*
 * Shows what a hovered container or skewer holds, one row per product, with a header, a radiation
 * total and a fold that hides or shows the rows. Rows come from a pool in spawnedProducts:
 * ClearWindow marks every row free, and PrepareRow claims one through FreeRow and fills it. Both
 * Show overloads set one hover target and null the other, subscribe Fold_Refreshing, and rebuild
 * the rows. Later fold refreshes reach RefreshShowIngredients, which rebuilds or hides the rows
 * from whichever target is set. Update scrolls, asks the hover window to hide once the hover
 * target is gone, and passes fold input on.
 */
using TMPro;
using System;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;
using CS.GUI;
using ProductQuantityPair = Baking.GUI.Hovers.ContainerHover.ProductQuantityPair;
using ProductPartMassPair = Baking.GUI.Hovers.ContainerHover.ProductPartMassPair;

namespace Shelter.GUI.Hovers
{
public class ContainerHover : CS.GUI.GUIObjectHover
{
    [SerializeField] protected AutoLocalizedTextMeshProUGUI headerText = null;
    [SerializeField] protected Image headerIcon = null;
    [SerializeField] GUIHoverWindowElement productPrefab = null;
    [SerializeField] float scrollSpeed = 10f;
    [SerializeField] RectTransform contentTransform = null;
    [SerializeField] Scrollbar scrollbar;
    [SerializeField] protected CS.GUI.HoverFold fold = null;
    [SerializeField] protected bool showHints = true;
    [SerializeField] protected GameObject radiationLayoutGroup = null;
    [SerializeField] protected TMP_Text radiationValue = null;
    [SerializeField] protected List<GameObject> thingsToHideWhenEmpty = null;
	[SerializeField]
    List<GUIHoverWindowElement> spawnedProducts = new List<GUIHoverWindowElement>();
    Skewer hoveredSkewer = null; 
    Container HoveredContainer = null;

    public override bool ShouldForceVisible
    {
        get
        {
            if (ContextStrategyController.Me.CurrentContextRelation != null)
            {
                // Forced visible while the current context relation has an update strategy named
                // "PipetteContextStrategy" or "PipetteSkewerStrategy"; TryStartHiding then returns
                // without hiding.
                if (ContextStrategyController.Me.CurrentContextRelation.UpdateStrategies.Where(x => x.Name.Equals("PipetteContextStrategy") || x.Name.Equals("PipetteSkewerStrategy")).FirstOrDefault() != null)
                {
                    return true;
                }
            }
            return false;
        }
    }

    GUIHoverWindowElement FreeRow
    {
        get
        {
            // Reuses the first row marked free and instantiates a new one only when none is left,
            // so the pool grows to the most rows shown at once and never shrinks. The caller has
            // to clear IsFree at once, as PrepareRow does; otherwise the next call returns the
            // same row.
            var freeProduct = spawnedProducts.FirstOrDefault (x => x.IsFree);

            if (freeProduct != null)
            {
                return freeProduct;
            }
            else
            {
                freeProduct = Instantiate (productPrefab);

                spawnedProducts.Add (freeProduct);

                // Passing false keeps the prefab's local layout values rather than its world
                // position under the content rect.
                freeProduct.transform.SetParent (contentTransform, false);

                return freeProduct;
            }
        }
    }
    List<GUIHoverWindowElement> VisibleProducts
    {
        get
        {
            return spawnedProducts.Where (x => x.IsFree == false).ToList();
        }
    }

    protected override void Update()
    {
        base.Update();

        if (scrollbar != null && scrollbar.isActiveAndEnabled)
        {
            FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed, false);
        }

        // The hide check runs before fold input, so a hover that is closing takes no fold toggle
        // in that frame.
        if (ShouldHideHover())
        {
            TryStartHiding();
            return;
        }

        // Fold input is handled only when at least one row is in use or the fold is open.
        if (spawnedProducts.Any(x => x.IsFree == false) == true || !fold.Fold)
        {
            if (showHints)
            {
                HandleHoverContentInput(fold.ChangeFold);
            }
        }
    }

    protected virtual bool ShouldHideHover()
    {
        var hovered = Game.KitchenServices.KitchenInput.hoveredClickable;
        // A StandContainer target never asks to hide.
        if (HoveredContainer is StandContainer)
        {
            return false;
        }
        // Hides when no target is tracked, or when the kitchen input's hovered clickable is
        // neither a Container nor a Skewer. The && binds tighter than ||, so the second test
        // applies even while a target is set.
        return (HoveredContainer == null && hoveredSkewer == null) || !(hovered is Container) && !(hovered is Skewer);
    }

    protected virtual void UpdateContainerInfo(Container container)
    {
        // Assigns the raw key; the skewer path runs its key through Localization.Get instead.
        headerText.text = "container_" + container.id;

        PresentationUtils.GetIcon(container, out var icon, out _);

        headerIcon.sprite = icon;
    }

    public virtual void Show(Container container)
    {
        if (HideHoverDueToRifle())
        {
            return;
        }

		// Shown before the rows refresh, as their bars start coroutines.
		gameObject.SetActive(true);

        // Each call adds a handler, and only Hide removes it, so it must be matched by a Hide
        // outside pause.
        fold.Refreshing += Fold_Refreshing;
        fold.Fold = true;
        fold.Refresh ();

        HoveredContainer = container;
        hoveredSkewer = null;
        // Rows from the previous target are marked free before new ones are claimed.
        ClearWindow();

        UpdateContainerInfo (container);

        PrepareProductsToShow(container);

        fold.Refresh();

        ShowHideElementsIfEmpty ();

        // With atShow true and the fold closed, this does nothing; with the fold open, it
        // deactivates every row object.
        RefreshShowIngredients(true);

        // While the player holds a Pipette, the hover window also shows its additive pipette hover
        // at this transform.
        if (Player.Me.ActiveMovable is Pipette pip)
        {
            GUIKitchen.Me.hoverWindow.ShowAdditive (pip, this.transform);
        }
    }
    public void Show(Skewer skewer)
    {
        if (HideHoverDueToRifle())
        {
            return;
        }

        HoveredContainer = null;
        fold.Refreshing += Fold_Refreshing;

        // Unlike the container overload, the fold is reset before the object is activated.
        fold.Fold = true;
        fold.Refresh();

        gameObject.SetActive(true);

        hoveredSkewer = skewer;

		ClearWindow();

		headerText.text = Localization.Get("tool_" + skewer.id);

        headerIcon.sprite = PresentationUtils.GetIcon(skewer);

        PrepareProductsOnSkewer();

        fold.Refresh();

        ShowHideElementsIfEmpty();

        RefreshShowIngredients(true);

        if (Player.Me.ActiveMovable is Pipette pip)
        {
            GUIKitchen.Me.hoverWindow.ShowAdditive (pip, this.transform);
        }
    }

    /// <summary>
    /// Hover is suppressed in Shelter state while any weapon is equipped. If the shelter service or
    /// weapon manager is null, the ?. chain yields null and the hover is allowed.
    /// </summary>
    static bool HideHoverDueToRifle()
    {
        if (GameManager.Me.GameState.HasFlag(GameState.Shelter) && Game.CurrentShelterGameService?.WeaponManager?.CurrentWeapon != null)
        {
            return true;
        }
        return false;
    }

    private void ShowHideElementsIfEmpty ()
    {
        foreach (var thingToHide in thingsToHideWhenEmpty)
        {
            // The listed objects stay visible while any row is in use or the fold is open.
            thingToHide.SetActive(spawnedProducts.Any(x => x.IsFree == false) || !fold.Fold);
        }
    }

    void PrepareProductsOnSkewer()
    {
        // Sums mass per product ID so each product gets one row; for example, two attached parts
        // with ID 5 and masses 0.2 and 0.3 give one entry of 0.5.
        var productsWithoutRepetition = new Dictionary<int, float>();

        foreach(var product in hoveredSkewer.AttachedProducts)
        {
            if(!productsWithoutRepetition.Any(x => x.Key == product.ID))
            {
                productsWithoutRepetition.Add(product.ID, product.GetMass());
            }

            else
            {
                productsWithoutRepetition[product.ID] += product.GetMass();
            }
        }

        HandleRadiation(productsWithoutRepetition);
    }

    /// <summary>
    /// Reads hoveredSkewer, so it is only valid on the skewer path. Radioactivity is added once per
    /// distinct ID rather than once per attached piece.
    /// </summary>
    protected virtual void HandleRadiation(Dictionary<int, float> productsWithoutRepetition)
    {
        int radiation = 0;

        foreach (var product in productsWithoutRepetition)
        {
            radiation += RadiationCalculator.GetProductRadioactivity(product.Key);

            var productGroup = ProductsManager.Me.GetProductGroup(product.Key);

            // Each row gets the attached parts whose stats.productID equals the key, together with
            // the summed mass.
            PrepareRow(productGroup, product.Value, hoveredSkewer.AttachedProducts.Where(x => x.stats.productID == product.Key).ToList());
        }

        radiationValue.text = radiation.ToString();
        // The radiation line shows only for a positive total.
        radiationLayoutGroup.gameObject.SetActive(radiation > 0);
    }

    protected void Fold_Refreshing()
    {
        RefreshShowIngredients(false);
    }

    protected virtual void RefreshShowIngredients(bool atShow)
    {
        // A closed fold with atShow false rebuilds the rows from whichever target is set,
        // container first. An open fold deactivates the row objects but leaves them marked in use.
        if (fold.Fold)
        {
            if (!atShow)
            {
                ClearWindow();
                if(HoveredContainer != null)
                {
                    PrepareProductsToShow(HoveredContainer);
                }

                else if(hoveredSkewer != null)
                {
                    PrepareProductsOnSkewer();
                }
            }
        }
        else
        {
            foreach (var itemGO in this.spawnedProducts)
            {
                itemGO.gameObject.SetActive(false);
            }
        }
    }

    void TryStartHiding()
    {
        if (ShouldForceVisible)
        {
            return;
        }
        // Passes HoveredContainer, which is null while a skewer is hovered.
        GUIKitchen.Me.hoverWindow.Hide(HoveredContainer);
    }

    public override void Hide ()
    {
        base.Hide();

        // While the game is paused, the rows and the fold subscription are kept, so the hover
        // still holds its content after pause.
        if (!GameManager.Paused)
        {
            ClearWindow();
            fold.Refreshing -= Fold_Refreshing;
        }
    }

    protected void ClearWindow()
    {
        // Rows are only flagged free, not destroyed or deactivated here; FreeRow reuses them
        // later.
        this.spawnedProducts.ForEach(x => x.IsFree = true);
    }


    protected void PrepareProductsToShow(Container container)
    {
        // Every dictionary value is a one-element list whose single pair holds the summed mass,
        // which is why only Value[0] is read below.
        var ingredientsAndCounts = GetIngredientsAndCounts(container, out List<ProductPart> productParts, out List<ProductQuantityPair> virtuals);

        foreach (var ingredient in ingredientsAndCounts)
        {
            var productID = ingredient.Key;

            ProductGroup productGroup;

            if (productID == Constants.Me.fluidInfos.MixtureID)
            {
                // With more than one taken flavour, the mixture group is shown; otherwise the
                // group of the container's fluid state is used. This indexes
                // virtualProductPartStats[0], so it relies on at least one virtual entry.
                if (container.virtualProductPartStats[0].takenFlavours.Count > 1)
                {
                    productGroup = ProductsManager.Me.GetProductGroup(Constants.Me.fluidInfos.MixtureID);
                }
                else
                {
                    productGroup = ProductsManager.Me.GetProductGroup(container.GetContainerFluidState());
                }

                var mixture = container.virtualProductPartStats.FirstOrDefault(x => x.productID == productID);
                // Mixture rows get no part list, only the mixture stats.
                PrepareRow(productGroup, ingredient.Value[0].mass, null, mixture);
            }
            else
            {
                productGroup = ProductsManager.Me.GetProductGroup(productID);

                // Passes every collected part with this ID, including parts that
                // GetIngredientsAndCounts skipped for lacking a PhysicsController.
                PrepareRow(productGroup, ingredient.Value[0].mass, productParts.Where(x => x.stats.productID == productID).ToList());
            }
        }

        HandleRadiation(container);
    }

    protected virtual void HandleRadiation(Container container)
    {
        var radiation = RadiationCalculator.Calculate(container);
        radiationValue.text = radiation.ToString();
        radiationLayoutGroup.gameObject.SetActive(radiation > 0);
    }

    protected void PrepareRow(ProductGroup productGroup, float quantity, List<ProductPart>  parts, ProductPartStats mixture = null)
    {
        var free = this.FreeRow;
        free.IsFree = false;
        free.Count = quantity;
        // Mixture is assigned only when given, so a reused row keeps the value from its last use
        // when none is passed.
        free.ProductParts = parts;

        if (mixture != null)
        {
            free.Mixture = mixture;
        }

        free.Fill(productGroup);
    }

    Dictionary<int, List<ProductPartMassPair>> GetIngredientsAndCounts(Container container, out List<ProductPart> productParts, out List<ProductQuantityPair> virtuals)
    {
        // Collects ProductParts from the container's movables recursively, dropping null entries.
        productParts = container.MovablesRecursive.OfType<ProductPart>().Where(x => x != null).ToList();

        virtuals = container.virtualProductPartStats.Select(x => new ProductQuantityPair(x.productID, x.quantity)).ToList();

        Dictionary<int, List<ProductPartMassPair>> out_ingredientsAndCounts = new Dictionary<int, List<ProductPartMassPair>>();

        foreach (var productPart in productParts)
        {
            // Only parts with a live PhysicsController add mass, through UnityEngine.Object's bool
            // conversion.
            if (productPart.PhysicsController)
            {
                int productID = productPart.stats.productID;
                if (!out_ingredientsAndCounts.ContainsKey(productID))
                {
                    out_ingredientsAndCounts[productID] = new List<ProductPartMassPair>();

                    out_ingredientsAndCounts[productID].Add(new ProductPartMassPair());
                }
                out_ingredientsAndCounts[productID][0].mass += productPart.GetMass();
            }
        }

        foreach (var virt in virtuals)
        {
            if (!out_ingredientsAndCounts.ContainsKey(virt.productID))
            {
                out_ingredientsAndCounts[virt.productID] = new List<ProductPartMassPair>() {
                    new ProductPartMassPair()
                };
            }

            // Liquid virtual quantities are divided by 1000 before being added, and others are
            // added as they are; for example, a liquid virtual of 250 adds 0.25.
            if(ProductsManager.Me.GetProductGroup(virt.productID).type == ProductType.Liquid)
            {
                out_ingredientsAndCounts[virt.productID][0].mass += virt.quantity / 1000f;
            }
            else
            {
                out_ingredientsAndCounts[virt.productID][0].mass += virt.quantity;
            }
        }

        return out_ingredientsAndCounts;
    }
}
}
