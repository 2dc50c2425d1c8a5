/*
 * A nigiri station row with an empty state. SetupForEmpty shows a placeholder icon, hides the
 * product icon and thermal bar, and clears the name. SetupForGroup swaps the icons back and fills
 * the row normally.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Hovers
{
public class GUISushiNigiriStationHoverElement : GUISushiHoverListElementBase
{
    [SerializeField]
    private GameObject emptyEntryIcon;

    public void SetupForEmpty()
    {
        emptyEntryIcon.gameObject.SetActive(true);
        
        icon.gameObject.SetActive(false);
        thermalBar.SetForceHidden(true);
        productNameTextUGUI.text = string.Empty;
    }

    public void SetupForGroup(ProductGroup productGroup, ProductPart productPart = null)
    {
        emptyEntryIcon.gameObject.SetActive(false);
        icon.gameObject.SetActive(true);

        FillProductInfo(productGroup, productPart);
    }

    protected override bool ShouldThermalBeActive()
    {
        // Checks group for null before the base reads group.type, so a row never filled with a
        // group does not throw in Update.
        return group != null && base.ShouldThermalBeActive();
    }
}
}
