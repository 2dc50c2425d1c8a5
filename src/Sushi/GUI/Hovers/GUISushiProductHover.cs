/*
 * Shows a hover for either a single product part or a whole product. Each Show records which one
 * is hovered and clears the other, then runs the shared setup followed by the specific one. The
 * header tracks the part, its quantity and its icon. If the player is holding a pipette, an
 * additive pipette hover opens in the same layout root. Update shows a pickup hint over infinite
 * products and hides the window once neither target is set, and Hide clears the header's tracked
 * part.
 */
using System.Collections.Generic;
using CS.GUI;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Sushi.GUI.Hovers
{
public class GUISushiProductHover : GUIObjectHover
{
    [SerializeField]
    private GUISushiHoverHeader header;

    [SerializeField]
    private GUISushiProductUsabilityIcons usabilityIcons;

    [SerializeField]
    private TextMeshProUGUI quantityText;

    /// <summary>
    /// At most one of HoveredPart and HoveredProduct is set by Show.
    /// </summary>
    public ProductPart HoveredPart { get; private set; }
        
    public Product HoveredProduct { get; private set; }

    public void Show(
        ProductPart pp,
        [CanBeNull] List<ProductPart> others = null)
    {
        HoveredPart = pp;
        HoveredProduct = null;
            
        SetHeaderText(pp);
        // The shared actions run first, so the header heat is reset before the part becomes
        // tracked.
        DoCommonShowActions(pp.stats.productID);
        DoShowActionsForProductPart(pp, others);
    }

    public void Show(Product product)
    {
        HoveredPart = null;
        HoveredProduct = product;

        SetHeaderText(product.ID);
        DoCommonShowActions(product.ID);
        DoShowActionsForProduct(product);
    }

    private void DoCommonShowActions(int productId)
    {
        gameObject.SetActive(true);
        header.ResetHeat();

        if (Player.Me.ActiveMovable is Pipette pipette)
        {
            GUIKitchen.Me.hoverWindow.ShowAdditive(pipette, LayoutRoot);
        }
    }
        
    private void DoShowActionsForProductPart(ProductPart pp, List<ProductPart> others)
    {
        usabilityIcons.Refresh(pp.stats.productID, pp);
        header.TrySetQuantityText(pp, others);
        header.SetTrackedProductPart(pp, others);
            
        header.SetIcon(SushiPresentationUtils.GetProductIcon(pp));
    }
        
    private void DoShowActionsForProduct(Product product)
    {
        usabilityIcons.Refresh(product.ID, null);
        quantityText.text = PresentationUtils.GetProductCountString(product);
        header.SetTrackedProductPart(null, null);

        // A product without a group gets a null icon.
        header.SetIcon(product.group != null ? product.group.icon : null);
    }

    protected override void Update()
    {
        base.Update();
        DisplayHintIfApplicable();

        // Closes the hover once neither a part nor a product is held, as judged by IsNull.
        if (HoveredProduct.IsNull() && HoveredPart.IsNull())
        {
            Hide();
        }
    }

    private void DisplayHintIfApplicable()
    {
        if (Game.KitchenServices.KitchenInput.CurrentHovered is InfiniteProduct)
        {
            Game.Input.LeftClick.ShowUIHint("tut_pickup");
        }
    }

    public override void Hide()
    {
        if (IsShown)
        {
            base.Hide();
            // The tracked part is cleared only when the window was actually shown.
            header.SetTrackedProductPart(null, null);
        }
    }

    /// <summary>
    /// The part overload uses the part-specific key; the id overload uses the group's NameLocId.
    /// </summary>
    private void SetHeaderText(ProductPart part)
    {
        string key = SushiPresentationUtils.GetProductPartLocKey(part);
        header.SetText(Localization.Get(key));
    }

    private void SetHeaderText(int productId)
    {
        ProductGroup productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(productId);
        header.SetText(Localization.Get(productGroup.NameLocId));
    }
}
}
