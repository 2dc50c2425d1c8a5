/*
 * Describes what one dish component must meet: product and alternatives, target quantity, cooking
 * goodness, a temperature window, cut-size limits and per-spice taste tolerances. Ratios are
 * copied in from DishComponentQualitySettings by SetQualityLimits and back out by
 * GetQualitySettingsCopy; SetCutQuantity and AddNewTasteRequirement turn them into absolute
 * limits. Ratios must therefore be set first, because changing them later does not update limits
 * already stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GoodnessTypeValue
{
    public GoodnesType goodnesType;
    public float reqValue = 100f;
}

[Serializable]
public class TasteRanges
{
    /// <summary>
    /// Fractions of the target taste value; CalculateTasteLimits multiplies each by that value to
    /// get the allowed deviation, so perfect below good below eatable gives nested bands.
    /// </summary>
    public float perfectTaste = 0.1f;
    public float goodTaste = 0.2f;
    public float eatableTaste = 0.3f;

    public TasteRanges() { }
    /// <summary>
    /// The copy lets SetQualityLimits and GetQualitySettingsCopy avoid sharing one TasteRanges
    /// instance with their source.
    /// </summary>
    public TasteRanges(TasteRanges toCopy)
    {
        perfectTaste = toCopy.perfectTaste;
        goodTaste = toCopy.goodTaste;
        eatableTaste = toCopy.eatableTaste;
    }
}

[Serializable]
public class DishComponentQualitySettings
{
    [SerializeField]
    public DishComponentQualityRequirements.CustomVector2 smallTechnicalLimit = new DishComponentQualityRequirements.CustomVector2(0.2f);
    [SerializeField]
    public DishComponentQualityRequirements.CustomVector2 bigTechnicalLimit = new DishComponentQualityRequirements.CustomVector2(0.3f);
    [SerializeField]
    public TasteRanges qualityRanges = new TasteRanges();
    public float temperatureRange = 15f;
    public float thermalWeight = 1f;
    public float temperatureWeight = 1f;
    public float technicalWeight = 1f;
    public float tasteWeight = 1f;
    public int productID = -1;
    public List<int> alternativeProductsID = new List<int>();
}

[Serializable]
public class DishComponentQualityRequirements
{
    public int productID = 0;
    public float targetQuantity = 0f;

    public List<int> alternativeProductsID = new List<int>();

    public float tasteWeight = 1f;
    public float thermalWeight = 1f;
    public float technicalWeight = 1f;
    public float temperatureWeight = 1f;
    /// <summary>
    /// Private ratio fields, fractions of the perfect cut quantity, kept apart from the public
    /// SmallTechnicalLimit and BigTechnicalLimit, which hold absolute bounds computed from them.
    /// </summary>
    [SerializeField]
    CustomVector2 smallTechnicalLimit = new CustomVector2(0.2f);
    [SerializeField]
    CustomVector2 bigTechnicalLimit = new CustomVector2(0.3f);
    [SerializeField]
    TasteRanges qualityRanges = new TasteRanges();
    public float temperatureRange = 15f;

    public List<GoodnessTypeValue> cookingType;
    public bool checkGoodOrGreater = true;
    public float goodTemperature = 60f;
    [SerializeField]
    public CustomVector2 SmallTechnicalLimit;
    [SerializeField]
    public CustomVector2 BigTechnicalLimit;
    public List<DishComponentTasteDescription> tasteRequirements = new List<DishComponentTasteDescription>();
    [SerializeField]
    public bool spearOnSkewer = false;

    public List<int> possibleWantedTastes = new List<int>();
    private int newpossibleTaste;

    /// <summary>
    /// Serializable pair of floats; in the limits X is the lower side and Y the upper, and the
    /// one-argument constructor puts the same value in both.
    /// </summary>
    [Serializable]
    public class CustomVector2
    {
        public float X;
        public float Y;


        public CustomVector2()
        {
        }
        public CustomVector2(float n)
        {
            this.X = n;
            this.Y = n;
        }
        public CustomVector2(float nX, float nY)
        {
            this.X = nX;
            this.Y = nY;
        }
    }

    public int CutPartPerfectQuantity
    {
        get
        {
            // Rounds the midpoint of the small cut bounds up: bounds 8 and 12 give 10, bounds 7
            // and 12 give 9.5 and so 10.
            return Mathf.CeilToInt((SmallTechnicalLimit.X + SmallTechnicalLimit.Y) / 2);
        }
    }

    /// <summary>
    /// The window is goodTemperature plus or minus temperatureRange, clamped to 20..100: 60 with
    /// range 15 gives 45..75, while 30 gives a minimum of 20 instead of 15, and 90 gives a maximum
    /// of 100.
    /// </summary>
    public float MinExpectedTemperature
    {
        get { return Mathf.Max(20, goodTemperature - temperatureRange); }
    }

    public float MaxExpectedTemperature
    {
        get { return Mathf.Min(100, goodTemperature + temperatureRange); }
    }

    /// <summary>
    /// Sums the main product and every taste ingredient, each priced as amount times quantity over
    /// value from ProductsManager; the main product counts only when its type passes IsProduct, the
    /// taste ingredients always count.
    /// </summary>
    public float ProductsCost
    {
        get
        {
            float value = 0;
            float productsAmount, productsValue;
            ProductType productType;
            ProductsManager.GetProductCostData(productID, out productsAmount, out productsValue, out productType);
            if (productType.IsProduct())
            {
                value += productsAmount * this.targetQuantity / productsValue;
            }
            foreach (DishComponentTasteDescription description in tasteRequirements)
            {
                ProductsManager.GetProductCostData(description.productID, out productsAmount, out productsValue, out productType);
                // Spice quantity scales with the component's target quantity: 200 with a per-gram
                // value of 5 gives 200*5/100 = 10.
                float rawSpices = this.targetQuantity * description.targetTasteValuePerGram / 100.0f;
                value += productsAmount * rawSpices / productsValue;
            }
            return value;
        }
    }

    /// <summary>
    /// Joins productID, each goodness type with its required value, the four weights, both absolute
    /// cut bounds, the good-or-greater flag and temperature, every taste requirement's own id and
    /// the wanted tastes, with no separators and numbers in the current culture. Ratios, target
    /// quantity, temperature range, alternatives and spearOnSkewer are left out; cookingType must
    /// be non-null here.
    /// </summary>
    public string GenerateUniqueID()
    {
        // The id starts with productID written as text.
        System.Text.StringBuilder id = new System.Text.StringBuilder(productID.ToString());
        this.cookingType.ForEach((GoodnessTypeValue type) =>
        {
            id.AppendFormat("{0}{1}", (int)type.goodnesType, type.reqValue);
        });
        id.AppendFormat("{0}{1}{2}{3}", tasteWeight, thermalWeight, technicalWeight, temperatureWeight);
        id.AppendFormat("{0}{1}", this.SmallTechnicalLimit.X, this.SmallTechnicalLimit.Y);
        id.AppendFormat("{0}{1}", this.BigTechnicalLimit.X, this.BigTechnicalLimit.Y);
        id.AppendFormat("{0}{1}", this.checkGoodOrGreater ? 1 : 0, this.goodTemperature);
        this.tasteRequirements.ForEach((DishComponentTasteDescription dctd) =>
        {
            id.Append(dctd.GenerateUniqueID());
        });
        this.possibleWantedTastes.ForEach((int d) =>
        {
            id.Append(d);
        });
        return id.ToString();
    }

    /// <summary>
    /// Copies the ratio settings in as new objects; productID, alternatives and the computed limits
    /// stay untouched, so only limits computed afterwards use the new ratios.
    /// </summary>
    public void SetQualityLimits(DishComponentQualitySettings dcql)
    {
        this.smallTechnicalLimit = new CustomVector2(dcql.smallTechnicalLimit.X, dcql.smallTechnicalLimit.Y);
        this.bigTechnicalLimit = new CustomVector2(dcql.bigTechnicalLimit.X, dcql.bigTechnicalLimit.Y);
        this.temperatureRange = dcql.temperatureRange;
        this.qualityRanges = new TasteRanges(dcql.qualityRanges);
        this.thermalWeight = dcql.thermalWeight;
        this.technicalWeight = dcql.technicalWeight;
        this.tasteWeight = dcql.tasteWeight;
        this.temperatureWeight = dcql.temperatureWeight;
    }

    /// <summary>
    /// Vectors and taste ranges are new objects, but alternativeProductsID is the same list, so
    /// changes to it show in both.
    /// </summary>
    public DishComponentQualitySettings GetQualitySettingsCopy()
    {
        return new DishComponentQualitySettings()
        {
            thermalWeight = thermalWeight,
            temperatureWeight = temperatureWeight,
            tasteWeight = tasteWeight,
            technicalWeight = technicalWeight,
            productID = productID,
            alternativeProductsID = alternativeProductsID,
            smallTechnicalLimit = new CustomVector2(smallTechnicalLimit.X, smallTechnicalLimit.Y),
            bigTechnicalLimit = new CustomVector2(bigTechnicalLimit.X, bigTechnicalLimit.Y),
            temperatureRange = temperatureRange,
            qualityRanges = new TasteRanges(qualityRanges)
        };
    }

    /// <summary>
    /// Stores the target temperature with a floor of 20, the same floor as MinExpectedTemperature.
    /// </summary>
    public void SetTemperature(float perfectTemperature)
    {
        this.goodTemperature = Mathf.Max(20, perfectTemperature);
    }

    public void SetCutQuantity(float perfectCutQ)
    {
        CalculateCutLimits(perfectCutQ);
    }
    /// <summary>
    /// Fills the new entry's tolerance fields from the current taste ratios before storing it, so
    /// the caller's object is changed in place.
    /// </summary>
    public void AddNewTasteRequirement(DishComponentTasteDescription dctd)
    {
        CalculateTasteLimits(dctd);
        this.tasteRequirements.Add(dctd);
    }

    /// <summary>
    /// Each tolerance is target value times a ratio, rounded to two decimals, with the over and
    /// under sides equal: a target of 3 with ratios 0.1, 0.2 and 0.3 gives 0.3, 0.6 and 0.9. Given
    /// an entry, only that entry is set; with null, every stored requirement is recomputed.
    /// </summary>
    void CalculateTasteLimits(DishComponentTasteDescription dctd = null)
    {
        float rounded = 2;
        float power = Mathf.Pow(10, rounded);

        if (dctd != null)
        {
            dctd.targetTastePerfectRangeOverPerGram = dctd.targetTastePerfectRangeUnderPerGram = Mathf.Round(dctd.targetTasteValuePerGram * this.qualityRanges.perfectTaste * power) / power;
            dctd.targetTasteGoodRangeOverPerGram = dctd.targetTasteGoodRangeUnderPerGram = Mathf.Round(dctd.targetTasteValuePerGram * this.qualityRanges.goodTaste * power) / power;
            dctd.targetTasteEatableRangeOverPerGram = dctd.targetTasteEatableRangeUnderPerGram = Mathf.Round(dctd.targetTasteValuePerGram * this.qualityRanges.eatableTaste * power) / power;
            return;
        }

        foreach (DishComponentTasteDescription dct in tasteRequirements)
        {
            dct.targetTastePerfectRangeOverPerGram = dct.targetTastePerfectRangeUnderPerGram = Mathf.Round(dct.targetTasteValuePerGram * this.qualityRanges.perfectTaste * power) / power;
            dct.targetTasteEatableRangeOverPerGram = dct.targetTasteEatableRangeUnderPerGram = Mathf.Round(dct.targetTasteValuePerGram * this.qualityRanges.eatableTaste * power) / power;
            dct.targetTasteGoodRangeOverPerGram = dct.targetTasteGoodRangeUnderPerGram = Mathf.Round(dct.targetTasteValuePerGram * this.qualityRanges.goodTaste * power) / power;
        }
    }
    /// <summary>
    /// Lower bound is perfect times (1 minus X) with a floor of 1, upper is perfect times (1 plus
    /// Y), both truncated to int: 10 with ratios 0.2 gives 8 and 12, and 1 gives a lower bound of 1
    /// instead of 0.8.
    /// </summary>
    void CalculateCutLimits(float perfectCutQ)
    {
        // A perfect quantity equal to targetQuantity leaves both stored bounds as they were.
        if (perfectCutQ == this.targetQuantity)
        {
            return;
        }

        this.SmallTechnicalLimit = new CustomVector2
            (
                (int)Mathf.Max
                (
                    perfectCutQ - (perfectCutQ * this.smallTechnicalLimit.X),
                    1.0f
                ),
                (int)
                (
                    perfectCutQ + (perfectCutQ * this.smallTechnicalLimit.Y)
                )
            );

        this.BigTechnicalLimit = new CustomVector2
            (
                (int)Mathf.Max
                (
                    perfectCutQ - (perfectCutQ * this.bigTechnicalLimit.X),
                    1.0f
                )
                ,
                (int)
                (
                    perfectCutQ + (perfectCutQ * this.bigTechnicalLimit.Y)
                )
            );
    }

    public void DrawCustomEditor(Action PerformOnDataChange = null)
    {
    }
}

/// <summary>
/// Taste requirement for one ingredient: computed tolerances on each side plus optional overrides,
/// where -1 means no override.
/// </summary>
[Serializable]
public class DishComponentTasteDescription
{
    public int productID;
    public float targetTasteValuePerGram;
    public List<int> alternativesProductIDs = new List<int>();
    public float targetTastePerfectRangeOverPerGram;
    public float targetTastePerfectRangeUnderPerGram;
    public float targetTasteGoodRangeOverPerGram;
    public float targetTasteGoodRangeUnderPerGram;
    public float targetTasteEatableRangeOverPerGram;
    public float targetTasteEatableRangeUnderPerGram;

    public float targetPerfectTasteOverrideOver = -1;
    public float targetGoodTasteOverrideOver = -1;
    public float targetEatableTasteOverrideOver = -1;

    public float targetPerfectTasteOverrideUnder = -1;
    public float targetGoodTasteOverrideUnder = -1;
    public float targetEatableTasteOverrideUnder = -1;

    /// <summary>
    /// Returns the override unless it is exactly -1, so any other value, 0 included, replaces the
    /// computed tolerance.
    /// </summary>
    public float TargetTastePerfectRangeOverPerGram {
        get
        {
            return (targetPerfectTasteOverrideOver == -1 ?
                this.targetTastePerfectRangeOverPerGram : targetPerfectTasteOverrideOver);
        }
    }

    public float TargetTastePerfectRangeUnderPerGram
    {
        get
        {
            return (targetPerfectTasteOverrideUnder == -1 ?
                this.targetTastePerfectRangeUnderPerGram : targetPerfectTasteOverrideUnder);
        }
    }

    public float TargetTasteGoodRangeOverPerGram
    {
        get
        {
            return (targetGoodTasteOverrideOver == -1 ?
                this.targetTasteGoodRangeOverPerGram : targetGoodTasteOverrideOver);
        }
    }

    public float TargetTasteGoodRangeUnderPerGram
    {
        get
        {
            return (targetGoodTasteOverrideUnder == -1 ?
                this.targetTasteGoodRangeUnderPerGram : targetGoodTasteOverrideUnder);
        }
    }

    public float TargetTasteEatableRangeOverPerGram
    {
        get
        {
            return (targetEatableTasteOverrideOver == -1 ?
                this.targetTasteEatableRangeOverPerGram : targetEatableTasteOverrideOver);
        }
    }

    public float TargetTasteEatableRangeUnderPerGram
    {
        get
        {
            return (targetEatableTasteOverrideUnder == -1 ?
                this.targetTasteEatableRangeUnderPerGram : targetEatableTasteOverrideUnder);
        }
    }

    /// <summary>
    /// Uses product id, target value and the six computed tolerances only, so changing an override
    /// or the alternatives keeps the same id.
    /// </summary>
    public string GenerateUniqueID()
    {
        System.Text.StringBuilder id = new System.Text.StringBuilder();

        id.AppendFormat("{0}{1}", this.productID, this.targetTasteValuePerGram);
        id.AppendFormat("{0}{1}", this.targetTastePerfectRangeOverPerGram, this.targetTastePerfectRangeUnderPerGram);
        id.AppendFormat("{0}{1}", this.targetTasteGoodRangeOverPerGram, this.targetTasteGoodRangeUnderPerGram);
        id.AppendFormat("{0}{1}", this.targetTasteEatableRangeOverPerGram, this.targetTasteEatableRangeUnderPerGram);
        return id.ToString();
    }
}
