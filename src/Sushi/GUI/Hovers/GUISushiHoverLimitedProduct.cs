/*
 * Fills a hover panel for a limited product and then activates it. Show sets the localized name
 * key, the group icon, a count badge, a weight or quantity line and the usability icons, in that
 * order, before turning the panel on. While the panel is shown, Update also displays a pickup hint
 * on left click whenever the kitchen input is hovering a limited product.
 */
using System;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using Sushi.GUI;
using Sushi.GUI.Hovers;

namespace Sushi.GUI.Hovers
{
public class GUISushiHoverLimitedProduct : GUIObjectHover
{
    [SerializeField]
    private TMPro.TMP_Text itemCount;

    [SerializeField]
    private UnityEngine.UI.Image itemCountBackgroundAndParent;

    [SerializeField]
    private AutoLocalizedTextMeshProUGUI productName;

    [SerializeField]
    private UnityEngine.UI.Image productIcon;

    [SerializeField]
    private TMPro.TMP_Text productWeight;

    [SerializeField]
    private GUISushiProductUsabilityIcons usabilityIcons;

    public void Show(LimitedProduct limitedProduct)
    {
        productName.text = TemporalSingleton<ProductsManager>.Me.GetProductNameLocalizationKey(limitedProduct.ID);
        productIcon.sprite = limitedProduct.group.icon;
        // The badge is hidden when the count is zero or below, and always in sandbox mode.
        itemCountBackgroundAndParent.gameObject.SetActive(ShouldItemCountBeShown(limitedProduct));
        // The badge text is set even when the badge is hidden. The count is clamped to 0..99, so
        // 150 shows "99" and -3 shows "0".
        itemCount.text = Mathf.Clamp(limitedProduct.Count, 0, 99).ToString();

        // Liquids show the group's stats quantity, while other types format the limited product
        // itself.
        if (limitedProduct.group.type == ProductType.Liquid)
        {
            productWeight.text = PresentationUtils.GetProductCountString(limitedProduct.group.stats.quantity);
        }
        else
        {
            productWeight.text = PresentationUtils.GetProductCountString(limitedProduct);
        }

        // Passing null gives the icons no specific part; only the group id is used.
        usabilityIcons.Refresh(limitedProduct.group.id, null);
        gameObject.SetActive(true);
    }

    private static bool ShouldItemCountBeShown(LimitedProduct limitedProduct)
    {
        return limitedProduct.Count > 0 && !Singleton<GameManager>.Me.IsSandboxMode;
    }

    protected override void Update()
    {
        base.Update();

        if (Game.KitchenServices.KitchenInput.CurrentHovered is LimitedProduct)
        {
            Game.Input.LeftClick.ShowUIHint("tut_pickup");
        }
    }
}
}
