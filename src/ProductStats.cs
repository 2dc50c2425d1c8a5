/*
 * Serializable per-product settings: flavour, color, density, melting curve, thermal multipliers,
 * quantity and limits. Clone makes a shallow copy, while the CloneToPartStats overloads build a
 * ProductPartStats for a part with its own flavour and thermal copies, a given quantity, and an ID
 * and type taken from an owner or passed in.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using WanzyeeStudio.Json;

[System.Serializable]
public class ProductStats
{
    [SerializeField, JsonProperty]
    private ProductFlavour flavour;
    public float addColorWeight = 1;
    [JsonConverter(typeof(ColorConverter))]
    public Color color;
    [SerializeField]
    private AnimationCurve meltingSpeedOverTemperature;
    [Range(0, 2)]
    public float density;
    [SerializeField, JsonProperty]
    private ThermalGoodness thermalGoodness;

    public float quantity;
    /// <summary>
    /// Copied into part stats; the axis-based slicer only cuts parts whose Quantity is at least
    /// twice this value.
    /// </summary>
    public float maxMinCutQ = 5;
    public float onProductSpiceCapPerMilliliter;
    public float onProductFluidCapPerMilliliter;
    public GoodnesType fluidGoodnesType;
    public float gramsToMililitersMultiplier = 1;

    public int meltedProductID = -1;

    [JsonIgnore]
    public ProductFlavour Flavour => flavour;

    [JsonIgnore]
    public ThermalGoodness ThermalGoodness => thermalGoodness;

    [JsonIgnore]
    public AnimationCurve MeltingSpeedOverTemperature => meltingSpeedOverTemperature;

    public ProductStats Clone(Product newOwner)
    {
        // MemberwiseClone copies references, so the clone shares flavour, thermal goodness, the
        // melting curve and the other reference fields with the original.
        var ret = (ProductStats)MemberwiseClone();
        
        ret.flavour = flavour;
        ret.thermalGoodness = thermalGoodness;
        
        return ret;
    }

    private ProductPartStats CloneToPartStats(float quantity)
    {
        // Unlike Clone, thermal goodness and flavour are cloned here, takenFlavours starts empty,
        // and quantity comes from the argument rather than this object's quantity field; the
        // melting curve is still shared.
        var ret = new ProductPartStats()
        {
            thermalGoodness = thermalGoodness.Clone(),
            takenFlavours = new Dictionary<int, float>(),
            flavour = flavour.Clone(),
            quantity = quantity,
            density = density,
            addColorWeight = addColorWeight,
            color = color,
            FluidGoodnesType = fluidGoodnesType,
            maxMinCutQ = maxMinCutQ,
            gramsToMililitersMultiplier = gramsToMililitersMultiplier,
            MeltingSpeedOverTemperature = MeltingSpeedOverTemperature,
            meltedProductID = meltedProductID
        };

        return ret;
    }

    public ProductPartStats CloneToPartStats(Product owner, float quantity)
    {
        var ret = CloneToPartStats(quantity);

        ret.productID = owner.ID;
        ret.type = owner.group.type;

        return ret;
    }

    public ProductPartStats CloneToPartStats(int id, ProductType productType, float quantity)
    {
        var ret = CloneToPartStats(quantity);
        
        ret.productID = id;
        ret.type = productType;
        
        return ret;
    }

}
