/*
 * Fills the rice and nori rows of the maki station hover from the mat's active content and sets
 * their added or missing icons. With content, the nori row uses the content's nori id. The rice
 * row shows blob count over required count until the rice is spread enough, then hides that text
 * and shows the added icon. Without content, fixed default rice and nori groups are shown and both
 * icons read as missing.
 */
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Sushi.GUI.Hovers
{
public class GUISushiMakiStationHoverRiceAndNoriSection : MonoBehaviour
{
    [SerializeField]
    private GameObject sectionParent;

    [SerializeField]
    private GUISushiMakiStationHoverListElement riceListElement;
    
    [SerializeField]
    private GUISushiHoverListElementBase noriListElement;

    [SerializeField]
    private Image riceAddedIcon;

    [SerializeField]
    private GameObject riceAddedIconParent;

    [SerializeField]
    private Image noriAddedIcon;

    [SerializeField]
    private Sprite itemAddedIcon;

    [SerializeField]
    private Sprite itemMissingIcon;

    [SerializeField]
    private Color itemAddedColor;

    [SerializeField]
    private Color itemMissingColor;

    /// <summary>
    /// Used for the rice row whenever there is no content, or the content holds no rice yet.
    /// </summary>
    [SerializeField]
    private int defaultRiceIdForIcon = 6050;

    public void SetActive(bool active)
    {
        sectionParent.SetActive(active);
    }

    public void Setup(RollingMat rollingMat)
    {
        RollingMatContent activeContent = rollingMat.GetActiveContent();
        bool contentIsNotNull = activeContent != null;

        if (contentIsNotNull)
        {
            noriListElement.FillProductInfo(TemporalSingleton<ProductsManager>.Me.GetProductGroup(activeContent.GetNoriId()));

            // With no rice yet, the default id keeps the row's name and icon filled.
            int riceProductId = activeContent.RiceHolder.HasAnyRice
                ? activeContent.RiceHolder.RiceId
                : defaultRiceIdForIcon;

            ProductGroup riceGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(riceProductId);
            NoriRiceHolder holder = activeContent.RiceHolder;
            // For example, 3 blobs of 5 required shows "(3/5)" in the not-full colour.
            riceListElement.Fill(riceGroup, holder.RiceBlobCount, holder.RequiredRiceCount, null);

            bool riceSurfaceCoveredEnough = holder.RiceSurface.IsRiceSpreadEnoughToPutIngredients();
            
            // These two toggles are opposites: the count text shows until coverage is enough, and
            // then only the icon shows.
            riceAddedIconParent.SetActive(riceSurfaceCoveredEnough);
            riceListElement.SetInfoTextActive(!riceSurfaceCoveredEnough);
        }
        else
        {
            noriListElement.FillProductInfo(TemporalSingleton<ProductsManager>.Me.GetProductGroup(6002));

            ProductGroup riceGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(defaultRiceIdForIcon);
            riceListElement.FillProductInfo(riceGroup);
            riceListElement.SetInfoTextActive(false);
            // The icon parent is shown here, but SetupIcons still gives it the missing sprite and
            // colour, because hasRice is false without content.
            riceAddedIconParent.SetActive(true);
        }

        SetupIcons(activeContent);
    }

    private void SetupIcons(RollingMatContent activeContent)
    {
        bool contentIsNotNull = activeContent != null;
        
        // The && short-circuits, so null content is never dereferenced.
        bool hasRice = contentIsNotNull && activeContent.RiceHolder.RiceSurface.IsRiceSpreadEnoughToPutIngredients();
        bool hasNori = contentIsNotNull && activeContent.HasNoriSet;

        SetupAddedOrMissingIcons(hasRice: hasRice, hasNori);
    }

    private void SetupAddedOrMissingIcons(bool hasRice, bool hasNori)
    {
        riceAddedIcon.sprite = hasRice
            ? itemAddedIcon
            : itemMissingIcon;

        riceAddedIcon.color = hasRice
            ? itemAddedColor
            : itemMissingColor;

        noriAddedIcon.sprite = hasNori
            ? itemAddedIcon
            : itemMissingIcon;

        noriAddedIcon.color = hasNori
            ? itemAddedColor
            : itemMissingColor;
    }
}
}
