/*
 * Holds the state of one product piece: quantity, temperature, thermal goodness, its own flavour,
 * flavours taken from other products, colour and density. It also does the arithmetic for
 * splitting, cloning, comparing and exchanging flavour. Subtracting or cloning a share scales
 * quantity and taken flavours together. Liquids with the mixture id act as blends whose
 * takenFlavours record how much of each ingredient they hold. TransportFlavours and TakeFlavours
 * move flavour between such a mixture and the pieces cooking in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

[Serializable]
public class ProductPartStats
{
    /// <summary>
    /// For fast access of commonly used values on product info
    /// </summary>
    [HideInInspector]
    public int productID;
    [HideInInspector]
    public string CustomNameID;

    [HideInInspector]
    public ProductType type;
    public float quantity;

    public float maxMinCutQ = 5;
    /// <summary>
    /// Converts grams to millilitres when a solid is blended into a liquid.
    /// </summary>
    public float gramsToMililitersMultiplier = 1;

    public float temperature = 20;
    public ThermalGoodness thermalGoodness;
    public int meltedProductID = -1;
    public ProductFlavour flavour;
    /// <summary>
    /// Maps a product id to the amount of that product's flavour absorbed. For mixtures it doubles
    /// as the ingredient list.
    /// </summary>
    public Dictionary<int, float> takenFlavours = new Dictionary<int, float>();
    public AnimationCurve MeltingSpeedOverTemperature;
    public float density;

    [Newtonsoft.Json.JsonConverter(typeof(WanzyeeStudio.Json.ColorConverter))]
    public Color color;
    public FluidColorData fluidsColorData = new FluidColorData();
    public float addColorWeight = 1.0f;

    /// <summary>
    /// Each taken flavour is added as a percentage of quantity, so the sum does not depend on
    /// dictionary order. Liquids leave quantity out, so the same liquid at different amounts hashes
    /// alike. Example for a liquid with id 3, no taken flavours and goodness 0: ((37*23+3)*23)*23 =
    /// 451766.
    /// </summary>
    public int HashedID
    {
        get
        {
            int hash = 37;
            hash = (hash * 23) + productID;

            hash *= 23;

            for (int i = 0; i < takenFlavours.Count; ++i)
            {
                hash += (int)((takenFlavours.ElementAt(i).Value * 100) / quantity);
            }

            hash = (hash * 23) + (int)thermalGoodness.AverageThermalGoodness;
            if (!type.Is(ProductType.Liquid))
                hash = (hash * 23) + (int)quantity;

            return hash;
        }
    }

    [SerializeField]
    GoodnesType fluidGoodnesType;
    public GoodnesType FluidGoodnesType
    {
        get
        {
            // A liquid with taken flavours derives its type only from its liquid ingredients.
            // Amounts from groups marked ThermalBoiling are weighed against all the rest.
            if (type.Is(ProductType.Liquid) && takenFlavours.Count > 0)
            {
                float cookedProp = 0.0f;
                float fried = 0.0f;
                foreach (var product in takenFlavours)
                {
                    ProductGroup prodGrp = null;
                    if (prodGrp == null)
                        prodGrp = ProductsManager.Me.GetProductGroup(product.Key);
                    if (prodGrp.type.Is(ProductType.Liquid))
                    {
                        if (prodGrp.stats.fluidGoodnesType == GoodnesType.ThermalBoiling)
                            cookedProp += product.Value;
                        else
                            fried += product.Value;
                    }
                }

                // Boiling wins when boiling amounts are at least four times the rest: 8 against 2
                // gives boiling, 6 against 2 gives frying. Because the comparison is negated, a
                // zero total for the rest gives an infinite or NaN ratio and also yields boiling.
                if (!(cookedProp / fried < 4.0f))
                {
                    return GoodnesType.ThermalBoiling;
                }
                else
                {
                    return GoodnesType.ThermalFrying;
                }
            }

            return fluidGoodnesType;
        }
        set
        {
            fluidGoodnesType = value;
        }
    }

    /// <summary>
    /// Reduces amount of product but also the flavours taken in that amount
    /// </summary>
    /// <param name="subtractQuantity">Amount of quantity to substract</param>
    /// <param name="reduceFlavours">If true will reduce taken flavors inside, default: true</param>
    public void SubtractQuantity(float subtractQuantity, bool reduceFlavours = true)
    {
        // calculate how much we need to clean from the product
        float proportionToSubtract = Mathf.Clamp01(subtractQuantity / quantity);
        // Example: quantity 10 and subtractQuantity 4 give a proportion of 0.4, leaving 6 and
        // every taken flavour at 60%. Subtracting 15 clamps to 1 and empties the piece.
        quantity -= proportionToSubtract * quantity;

        // unless quantity is approx to 0 we shall not return to 0
        if (Mathf.Approximately(quantity, 0))
        {
            quantity = 0;
            takenFlavours.Clear();
            return;
        }
        // otherwise substract proportionally of every taken flavour
        foreach (var key in takenFlavours.Keys.ToList())
        {
            takenFlavours[key] -= takenFlavours[key] * proportionToSubtract;
        }
    }

    /// <summary>
    /// Returns a fresh dictionary, so callers can change it without touching takenFlavours.
    /// </summary>
    public Dictionary<int, float> CondenseTastes()
    {
        var condensedTastes = new Dictionary<int, float>();
        foreach (var taste in takenFlavours)
        {
            if (!condensedTastes.ContainsKey(taste.Key))
            {
                condensedTastes[taste.Key] = taste.Value;
            }
            else
            {
                condensedTastes[taste.Key] += taste.Value;
            }
        }
        return condensedTastes;
    }

    /// <summary>
    /// Liquid quantity is a volume, converted to mass by density (200 at density 1.03 gives 206).
    /// Other products store mass directly.
    /// </summary>
    public float Mass
    {
        get
        {
            if (type.Is(ProductType.Liquid))
            {
                return density * quantity;
            }
            return quantity;
        }
    }

    public void ReceiveHeating(float deltaTime, float heatValue, GoodnesType gt, bool isEditorHeating = false)
    {
        thermalGoodness.ChangeValues(deltaTime * heatValue, gt, isEditorHeating);
    }

    /// <summary>
    /// Adds a share to each ingredient in toTakeDelta, except this product and the mixture id, in
    /// proportion to ownQuantity. With delta 10, ownQuantity 50 and totalMass 200 the share is 2.5.
    /// If portionOfTasteToTake holds 100 for that key, that mass is excluded and the share becomes
    /// 10 * 50 / 100 = 5.
    /// </summary>
    public void TakeFlavours(Dictionary<int, float> toTakeDelta, Dictionary<int, float> portionOfTasteToTake, float ownQuantity, float totalMass)
    {
        foreach (var pft in toTakeDelta)
        {
            if (pft.Key != productID && pft.Key != Constants.Me.fluidInfos.MixtureID && toTakeDelta.ContainsKey(pft.Key))
            {
                if (!takenFlavours.ContainsKey(pft.Key))
                {
                    takenFlavours.Add(pft.Key, 0);
                }

                float amourtOfTasteToParticularProduct = 0.0f;

                if (portionOfTasteToTake.ContainsKey(pft.Key))
                {
                    amourtOfTasteToParticularProduct = toTakeDelta[pft.Key] * (ownQuantity / (totalMass - portionOfTasteToTake[pft.Key]));
                }
                else
                {
                    amourtOfTasteToParticularProduct = toTakeDelta[pft.Key] * (ownQuantity / totalMass);
                }


                takenFlavours[pft.Key] += amourtOfTasteToParticularProduct;

                // Liquids also take on the ingredient's colour, weighted by the amount just
                // absorbed.
                if (type == ProductType.Liquid)
                {
                    ProductGroup grp = Game.Configurations.Common.Products.AllProducts.FirstOrDefault(prod => prod.id == pft.Key);
                    fluidsColorData.AddColor(grp.stats.color, grp.stats.addColorWeight, amourtOfTasteToParticularProduct);
                }

                // Entries that net to exactly zero are dropped, so they do not count in
                // takenFlavours.Count.
                if (takenFlavours[pft.Key] == 0)
                {
                    takenFlavours.Remove(pft.Key);
                }
            }
        }
    }

    /// <summary>
    /// Returns product id with highest share of ingredients
    /// </summary>
    public int GetMostQuantityTakenFlavour()
    {
        int id;
        float quantity;
        GetMostQuantityTakenFlavour(out id, out quantity);
        return id;
    }

    /// <summary>
    /// Gets product id, and quantity for product with most ingredients share
    /// </summary>
    public void GetMostQuantityTakenFlavour(out int id, out float quantity)
    {
        // Keeps the first strictly largest entry. With no positive entry the result stays id -1
        // and quantity 0.
        id = -1;
        quantity = 0;
        foreach (var flavour in takenFlavours)
        {
            if (flavour.Value > quantity)
            {
                id = flavour.Key;
                quantity = flavour.Value;
            }
        }
    }

    public ProductPartStats Clone()
    {
        // MemberwiseClone copies only shallowly, so the mutable members are replaced below with
        // copies. Other reference fields, such as MeltingSpeedOverTemperature, stay shared with
        // the source.
        var cloned = ((ProductPartStats)this.MemberwiseClone());
        cloned.flavour = flavour.Clone();
        cloned.thermalGoodness = thermalGoodness.Clone();
        cloned.takenFlavours = new Dictionary<int, float>();
        cloned.fluidsColorData = new FluidColorData(fluidsColorData);
        foreach (var taken in takenFlavours)
        {
            cloned.takenFlavours.Add(taken.Key, taken.Value);
        }
        return cloned;
    }

    /// <summary>
    /// Example: quantity 200 and gramMass 50 give a quarter-sized copy.
    /// </summary>
    public ProductPartStats CloneMass(float gramMass)
    {
        // The proportion is the given mass divided by quantity.
        return Clone(gramMass / quantity);
    }

    /// <summary>
    /// Leaves the source untouched and scales the copy's quantity, taken flavours and colour amount
    /// by the proportion. At 0.25, a colour total of 400 loses 300 and keeps 100.
    /// </summary>
    public ProductPartStats Clone(float proportion)
    {
        var cloned = ((ProductPartStats)this.MemberwiseClone());
        cloned.quantity *= proportion;
        cloned.flavour = flavour.Clone();
        cloned.thermalGoodness = thermalGoodness.Clone();
        cloned.takenFlavours = new Dictionary<int, float>();
        cloned.fluidsColorData = new FluidColorData(fluidsColorData);
        cloned.fluidsColorData.SubtractAmount(cloned.fluidsColorData.OverallAmount * (1.0f - proportion));
        foreach (var taken in takenFlavours)
        {
            cloned.takenFlavours.Add(taken.Key, taken.Value * proportion);
        }

        return cloned;
    }

    /// <summary>
    /// Starts from an empty mixture built from fluidTemplate. Liquids are mixed in, and their mass
    /// is summed into fluidMass. Spices only add quantity times FlavourValue to taken flavours,
    /// with no added quantity or mass. Other types are ignored.
    /// </summary>
    public static ProductPartStats PrepareFluid(
        List<ProductPartStats> inputProducts,
        ProductStats fluidTemplate,
        out float fluidMass,
        GameLogicMode gameLogic = GameLogicMode.Normal)
    {
        fluidMass = 0;
        // we prepare resulting fluid
        ProductPartStats fluidResult = fluidTemplate.CloneToPartStats(Constants.Me.fluidInfos.MixtureID, ProductType.Liquid, 0);
        // we add rest of the products
        foreach (ProductPartStats pps in inputProducts)
        {
            if (pps.type.Is(ProductType.Liquid))
            {
                float liquidMass;
                fluidResult.MixFluids(pps, out liquidMass, gameLogic);
                fluidMass += liquidMass;
                continue;
            }
            if (pps.type.Is(ProductType.Spice))
            {
                if (!fluidResult.takenFlavours.ContainsKey(pps.productID))
                {
                    fluidResult.takenFlavours.Add(pps.productID, 0f);
                }

                fluidResult.takenFlavours[pps.productID] += pps.quantity * pps.flavour.FlavourValue;
                continue;
            }
        }
        return fluidResult;
    }

    /// <summary>
    /// A mixture spreads a budget of flavourToCatalystPerSecond * density * quantity * deltaTime *
    /// temperatureMultiplier over its ingredients by share, each capped at what it holds. For
    /// example, a budget of 6 over {A:20, B:10} gives A 4 and B 2. Any other product returns only
    /// its own id, with its transported flavour times quantity.
    /// </summary>
    public Dictionary<int, float> TransportFlavours(float deltaTime, float temperatureMultiplier = 1.0f, List<ProductPart> partsHeatedByFluid = null)
    {
        var transportedTastes = new Dictionary<int, float>();
        if (productID == Constants.Me.fluidInfos.MixtureID)
        {
            float sumWights = takenFlavours.Values.Sum();
            float flavourToChange = flavour.flavourToCatalystPerSecond * density * quantity * deltaTime;
            flavourToChange *= temperatureMultiplier;
            var overallTakenTastes = new List<int>(takenFlavours.Keys);
            foreach (var key in overallTakenTastes)
            {
                float value = takenFlavours[key];
                float flavourInResult = flavourToChange * (value / sumWights);

                if (flavourInResult > value)
                {
                    flavourInResult = value;
                }

                transportedTastes.Add(key, flavourInResult);

                // if some food are hot and it's flavours get transported we need to remove them accordingly
                if (partsHeatedByFluid != null && partsHeatedByFluid.Any(d => d.ID != key))
                {
                    takenFlavours[key] -= flavourInResult;
                    if (takenFlavours[key] <= 0)
                    {
                        takenFlavours.Remove(key);
                    }
                }
            }
        }
        else
        {
            transportedTastes.Add(productID, flavour.Transport(deltaTime * temperatureMultiplier) * quantity);
        }
        return transportedTastes;
    }

    /// <summary>
    /// Uses the configured mixture product's stats as the template for a liquid of the given
    /// quantity.
    /// </summary>
    public static ProductPartStats CreateFluidTemplate(float quantity = 0.0f)
    {
        var mixtureProduct = Game.Configurations.Common.Products.AllProducts.FirstOrDefault(prod => prod.id == Constants.Me.fluidInfos.MixtureID);
        return mixtureProduct.stats.CloneToPartStats(mixtureProduct.id, mixtureProduct.type, quantity);
    }

    /// <summary>
    /// This is an overload, not an override of object.Equals, so == and collections do not use it.
    /// Floats are compared exactly, so values that differ only by rounding count as different.
    /// </summary>
    public bool Equals(ProductPartStats right)
    {
        if (productID != right.productID ||
            type != right.type ||
            quantity != right.quantity ||
            takenFlavours.Count != right.takenFlavours.Count ||
            thermalGoodness.AverageThermalGoodness != right.thermalGoodness.AverageThermalGoodness)
        {
            return false;
        }

        foreach (var takenKey in takenFlavours)
        {
            if (!right.takenFlavours.ContainsKey(takenKey.Key))
            {
                return false;
            }

            if (right.takenFlavours[takenKey.Key] != takenKey.Value)
            {
                return false;
            }
        }

        return true;
    }
}
