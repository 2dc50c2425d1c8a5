/*
 * A reusable hover row that shows a product group's localized name, with an optional coloured
 * multiplicity suffix, plus an icon and a thermal bar. FillProductInfo stores the group, sets the
 * name and icon, then refreshes the bar. Update then refreshes the bar every frame, from the
 * mass-weighted heat of ProductParts or, if there are none, from Mixture. The GameObject's active
 * state doubles as the pooling flag, so IsFree is true exactly when the row is inactive.
 * Subclasses change the thermal behaviour through the three virtual hooks at the end.
 */
using System.Collections.Generic;
using Baking.GUI.Hovers;
using CS.GUI;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Hovers
{
public class GUISushiHoverListElementBase : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI productNameTextUGUI;

    [SerializeField]
    protected GUISushiThermalProgressBar thermalBar;

    [SerializeField]
    protected Image icon;

    [SerializeField]
    private Color multiplicityTextColor;

    /// <summary>
    /// Set only by FillProductInfo. The base ShouldThermalBeActive reads group.type, so an active
    /// row expects FillProductInfo to have run first.
    /// </summary>
    protected ProductGroup group;

    /// <summary>
    /// When this list is non-empty it takes priority over Mixture for the thermal value.
    /// </summary>
    public List<ProductPart> ProductParts { get; set; }

    /// Production of composites used to retrieve heat.
    /// If null, it means that this element is being used for a ProductGroup without actual parts.
    public ProductPartStats Mixture { get; set; }

    /// <summary>
    /// Setting IsFree to true deactivates the row and setting it to false activates it; pools look
    /// for free rows through this property.
    /// </summary>
    public bool IsFree
    {
        get => !gameObject.activeSelf;
        set => gameObject.SetActive(!value);
    }

    protected float Quantity { get; set; }

    protected void Update()
    {
        RefreshThermalBar();
    }

    private void RefreshThermalBar()
    {
        bool shouldThermalBeActive = ShouldThermalBeActive();
        SetThermalSliderVisible(shouldThermalBeActive);

        if (shouldThermalBeActive)
        {
            UpdateThermal();
        }
    }

    /// <summary>
    /// Pass tempuraData without a part to describe tempura state directly. When a part is given and
    /// tempuraData is null, the part's own SushiProductTempura component is read instead.
    /// </summary>
    public void FillProductInfo(
        ProductGroup productGroup,
        [CanBeNull] ProductPart productPart = null,
        int? multiplicity = null,
        SushiProductTempuraData tempuraData = null)
    {
        group = productGroup;

        SetNameText(productPart, multiplicity, tempuraData);
        SetIcon(productPart, tempuraData);
        RefreshThermalBar();
    }

    private void SetIcon(ProductPart productPart, SushiProductTempuraData tempuraData)
    {
        // Explicit tempura data with hasTempura set wins over everything else.
        if (tempuraData is { hasTempura: true })
        {
            icon.sprite = SushiPresentationUtils.GetTempuraOverrideIcon(group.id);
            return;
        }

        // The part's component is only consulted when no tempuraData was passed. Data with
        // hasTempura false therefore forces the group icon, even if the part itself has tempura.
        if (tempuraData == null && productPart != null)
        {
            SushiProductTempura tempura = productPart.GetComponent<SushiProductTempura>();
            
            if (tempura != null && tempura.HasTempura)
            {
                icon.sprite = SushiPresentationUtils.GetTempuraOverrideIcon(group.id);
                return;
            }
        }
        
        icon.sprite = group.icon;
    }

    private void SetNameText(
        [CanBeNull] ProductPart productPart,
        int? multiplicity,
        [CanBeNull] SushiProductTempuraData tempuraData)
    {
        string nameString = Localization.Get(GetNameLocId(productPart, tempuraData));

        if (multiplicity.HasValue)
        {
            string multiplicityFormat = GetMultiplicityFormatString(multiplicity.Value);
            productNameTextUGUI.text = string.Format(multiplicityFormat, nameString);
        }
        else
        {
            productNameTextUGUI.text = nameString;
        }
    }

    private string GetNameLocId([CanBeNull] ProductPart productPart, [CanBeNull] SushiProductTempuraData tempuraData)
    {
        // Key choice, in order: tempura data with no part, then the part, then the group's
        // NameLocId. When both a part and tempura data are given, the part's key is used.
        return productPart == null && tempuraData != null
            ? SushiPresentationUtils.GetProductPartLocKey(group.id, tempuraData)
            : productPart != null
                ? SushiPresentationUtils.GetProductPartLocKey(productPart)
                : group.NameLocId;
    }

    private string GetMultiplicityFormatString(int multiplicity)
    {
        if (!productNameTextUGUI.richText)
        {
            UnityEngine.Debug.LogError("Multiplicity text should use rich text. The text will not display properly.");

            // Return only the format so it does not honor any text sent in below.
            return "{0}";
        }

        string multiplicityFormat;
        string colorHtml = ColorUtility.ToHtmlStringRGB(multiplicityTextColor);
        
        // For 3 the format is "{0} <color=#RRGGBB>(x3)</color>", and 99 still shows "(x99)". From
        // 100 upward it shows "(>99)". The doubled braces keep {0} as the slot that SetNameText
        // fills with the name.
        if (multiplicity < 100)
        {
            multiplicityFormat = $"{{0}} <color=#{colorHtml}>(x{multiplicity.ToString()})</color>";
        }
        else
        {
            multiplicityFormat = $"{{0}} <color=#{colorHtml}>(>99)</color>";
        }

        return multiplicityFormat;
    }

    private float GetThermalGoodness()
    {
        // With no parts, the value is Mixture's summarized heat, or 0 when there is no Mixture
        // either.
        if (ProductParts == null || ProductParts.Count == 0)
        {
            return Mixture != null
                ? Mixture.thermalGoodness.GetSummarizedHeat()
                : 0f;
        }

        // Example: a part of mass 2 with heat 0.5 and a part of mass 1 with heat 0.8 give (1.0 +
        // 0.8) / 3 = 0.6.
        float weightedThermalGoodness = 0f;
        float totalWeight = 0f;

        foreach (ProductPart part in ProductParts)
        {
            float weight = part.GetMass();
            weightedThermalGoodness += part.GetSummarizedHeat() * weight;
            totalWeight += weight;
        }

        weightedThermalGoodness /= totalWeight;
        
        return weightedThermalGoodness;
    }

    protected virtual void UpdateThermal()
    {
        thermalBar.Refresh(GetThermalGoodness());
    }

    protected virtual void SetThermalSliderVisible(bool shouldThermalBeActive)
    {
        thermalBar.SetForceHidden(!shouldThermalBeActive);
    }

    protected virtual bool ShouldThermalBeActive()
    {
        // Spice groups never show the thermal bar.
        return !group.type.Is(ProductType.Spice);
    }
}
}
