/*
 * Gathers static UI helpers: prices with skill multipliers and affordability checks, icon lookup
 * for products, containers, tools, dummies and shop items, and quantity text in localized ml/l or
 * g/kg. It also holds easing curves over 0..1, small coroutines for delays and fades, text
 * formatting, and the choice of cursor for a pizza machine error. GetPrice feeds CanAfford, the
 * object GetIcon backs the id-based one, and several curves build on Sin01WithMargins.
 */
using UnityEngine;
using System.Text;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using LanleTix;
using WI;

public static class PresentationUtils
{
    /// <summary>
    /// Null gives -1 as a no-price marker, which CanAfford rejects; only ProductGroup costs go
    /// through the skill multiplier.
    /// </summary>
    public static float GetPrice(this ICost o)
    {
        if(o != null)
        {
            if(o is ProductGroup)
            {
                return SkillPriceModifier(o as ProductGroup);
            }
            return o.Cost;
        }
        return -1f;
    }

    private static float SkillPriceModifier(ProductGroup pg)
    {
        float multipler = 1f;
        BetterLiquidPrices blp;
        BetterSpicePrices bsp;
        BetterProductPrices bpp;
        // The multiplier applies only when all three skills are found; if any is missing, the
        // plain cost is kept. Liquid and Spice use their own skill and every other type uses the
        // product skill, e.g. cost 50 with a multiplier of 0.8 gives 40.
        if(SkillSystem.TryGetSkillStatic<BetterLiquidPrices>(out blp) &&
           SkillSystem.TryGetSkillStatic<BetterSpicePrices>(out bsp) &&
           SkillSystem.TryGetSkillStatic<BetterProductPrices>(out bpp))
        {
            switch(pg.type)
            {
                case ProductType.Liquid:
                    multipler = blp.GetMultipler();
                    break;
                case ProductType.Spice:
                    multipler = bsp.GetMultipler();
                    break;
                default:
                    multipler = bpp.GetMultipler();
                    break;
            }
        }
        return pg.Cost * multipler;
    }

    public static bool CanAfford(Configuration.PricesConfigurationData.PriceData priceData)
    {
        float cost = PresentationUtils.GetPrice(Game.Configurations.Common.Prices.GetContent(priceData));
        return cost >= 0f && CanAfford(cost);
    }

    public static bool CanAfford(float cost)
    {
        // Cash exactly equal to the cost counts as affordable.
        return PlayerStats.Me.Cash >= cost;
    }

    /// <summary>
    /// Content is resolved in a fixed order: a ProductGroup directly, a Product through its group,
    /// ProductPartStats through its productID, then Container, Tool and DummyMovable. Only
    /// containers and tools get a type sprite, taken from their category, and a Tool that isn't a
    /// MovableTool gets a null individual sprite. Anything else returns false with both sprites
    /// null.
    /// </summary>
    public static bool GetIcon(object content, out Sprite individualSprite, out Sprite typeSprite)
    {
        typeSprite = null;
        ProductGroup grouped = content as ProductGroup;
        if(grouped == null)
        {
            Product p = content as Product;
            if(p)
            {
                grouped = p.group;
            }
            else
            {
                ProductPartStats productPartStats = content as ProductPartStats;
                if(productPartStats != null)
                {
                    grouped = ProductsManager.Me.GetProductGroup(productPartStats.productID);
                }
            }
        }
        if(grouped)
        {
            individualSprite = grouped.icon;
            return true;
        }
        Container c = content as Container;
        if(c)
        {
            individualSprite = c.icon;
            typeSprite = TypeIconsBank.GetUtensilTypeSprite(c.category);
            return true;
        }
        Tool tool = content as Tool;
        if(tool)
        {
            MovableTool t = tool as MovableTool;
            if(t)
            {
                individualSprite = t.icon;
            }
            else
            {
                individualSprite = null;
            }
            typeSprite = TypeIconsBank.GetUtensilTypeSprite(tool.category);
            return true;
        }
        DummyMovable dummy = content as DummyMovable;
        if(dummy)
        {
            individualSprite = dummy.Icon;
            return true;
        }
        individualSprite = null;
        return false;
    }

    /// <summary>
    /// Uses the same resolution as the overload above but returns only the individual icon. It
    /// checks DummyMovable before MovableTool and falls back to IUIPresentable, so a plain Tool
    /// yields null unless it implements that interface.
    /// </summary>
    public static Sprite GetIcon(this object content)
    {
        ProductGroup grouped = content as ProductGroup;
        if(grouped == null)
        {
            Product p = content as Product;
            if(p)
            {
                grouped = p.group;
            }
            else
            {
                ProductPartStats productPartStats = content as ProductPartStats;
                if(productPartStats != null)
                {
                    grouped = ProductsManager.Me.GetProductGroup(productPartStats.productID);
                }
            }
        }
        if(grouped)
        {
            return grouped.icon;
        }
        Container c = content as Container;
        if(c)
        {
            return c.icon;
        }
        DummyMovable dummy = content as DummyMovable;
        if(dummy)
        {
            return dummy.Icon;
        }
        MovableTool tool = content as MovableTool;
        if(tool)
        {
            return tool.icon;
        }
        IUIPresentable presentable = content as IUIPresentable;
        if(presentable != null)
        {
            return presentable.PresentationIcon;
        }
        return null;
    }

    public static Sprite GetIcon(AssetBundleType assetBundleType, int id)
    {
        // The numeric id doubles as the asset name inside the bundle. Products and parts share the
        // group lookup, and bundle items are loaded and passed through GetIcon by component. A
        // failed lookup logs an error and returns null; a bundle type without a case returns null
        // without logging.
        string fullName = id.ToString();
        Sprite icon = null;
        switch(assetBundleType)
        {
            case AssetBundleType.PRODUCTS:
            case AssetBundleType.PARTS:
                ProductGroup grouped = ProductsManager.Me.GetProductGroup(id);
                if(!grouped.IsNull())
                {
                    icon = PresentationUtils.GetIcon(grouped);
                }
                else
                {
                    Debug.LogError($"Cannot load group {fullName}");
                }
                break;
            case AssetBundleType.CONTAINERS:
                GameObject container = Game.AssetBundles.LoadAsset<GameObject>(assetBundleType, fullName);
                if(!container.IsNull())
                {
                    icon = PresentationUtils.GetIcon(container.GetComponent<Container>());
                }
                else
                {
                    Debug.LogError($"Cannot load container item {fullName}");
                }
                break;
            case AssetBundleType.DUMMY:
                GameObject dummy = Game.AssetBundles.LoadAsset<GameObject>(assetBundleType, fullName);
                if(!dummy.IsNull())
                {
                    icon = PresentationUtils.GetIcon(dummy.GetComponent<DummyMovable>());
                }
                else
                {
                    Debug.LogError($"Cannot load dummy item {fullName}");
                }
                break;
            case AssetBundleType.TOOLS:
                GameObject tool = Game.AssetBundles.LoadAsset<GameObject>(assetBundleType, fullName);
                if(!tool.IsNull())
                {
                    icon = PresentationUtils.GetIcon(tool.GetComponent<MovableTool>());
                }
                else
                {
                    Debug.LogError($"Cannot load tool item {fullName}");
                }
                break;
            case AssetBundleType.VIRTUAL:
                Configuration.PricesConfigurationData.PriceData priceData = Game.Configurations.Common.Prices.GetPriceData(id, AssetBundleType.VIRTUAL);
                ShopVirtualItem virtualContent = Game.Configurations.Common.Prices.GetContent<ShopVirtualItem>(priceData);
                if(!virtualContent.IsNull())
                {
                    icon = virtualContent.PresentationIcon;
                }
                else
                {
                    Debug.LogError($"Cannot load virtual item {fullName}");
                }
                break;
        }
        return icon;
    }

    public static string GetBoosterQuantity(int boosterQuantity, string separator = "")
    {
        // e.g. 250 with separator " " gives 250, a space, then the localized quantity_ml text.
        return boosterQuantity + separator + Localization.Get("quantity_ml");
    }

    public static string GetProductCountString(Product product, string separator = "", bool ignoreNotSpiceMultiply = false)
    {
        Baking.ProductSpawner.InfinityProductPlate plate = product as Baking.ProductSpawner.InfinityProductPlate;
        // && binds tighter than ||, so a product is fluid when it is an InfiniteFluidProduct but
        // not an InfiniteSpiceProduct, or a liquid plate. The 1000× scaling is skipped for spawn
        // products, for exactly InfiniteProduct (not subclasses) and for non-liquid plates.
        return GetProductCountString(product.GetMass(), product is InfiniteFluidProduct && !(product is InfiniteSpiceProduct) ||
                                     plate != null && plate.IsLiquidType, product is InfiniteSpiceProduct, separator,
                                     ignoreNotSpiceMultiply || product is InfiniteSpawnProduct || product.GetType() == typeof(InfiniteProduct)
                                     || (plate != null && !plate.IsLiquidType));
    }

    public static string GetProductCountString(this ProductGroup group, float Count, string separator = "", bool ignoreNotSpiceMultiply = false)
    {
        // A null group counts as neither fluid nor spice, so it is scaled by 1000 unless
        // ignoreNotSpiceMultiply is set.
        if(group)
        {
            return GetProductCountString(Count, group.type.Equals(ProductType.Liquid), group.type.Equals(ProductType.Spice), separator, ignoreNotSpiceMultiply);
        }
        return GetProductCountString(Count, false, false, separator, ignoreNotSpiceMultiply);
    }

    public static string GetProductCountString(float Count, bool fluid = false, bool spice = false, string separator = "", bool ignoreNotSpiceMultiply = false)
    {
        string countLocalized = "";
        // For fluids, 0.4 gives "<1" ml, 250.4 gives "250" ml and 1500 gives "1.5" l. ToString
        // follows the current culture, so the decimal separator may be a comma.
        if(fluid)
        {
            if(Count < 1)
            {
                countLocalized = "<1" + separator + Localization.Get("quantity_ml");
            }
            else if(Count < 1000)
            {
                countLocalized = Count.ToString("F0") + separator + Localization.Get("quantity_ml");
            }
            else
            {
                countLocalized = (Count * 0.001).ToString("F1") + separator + Localization.Get("quantity_l");
            }
        }
        else
        {
            float physicalAmount = Count;
            // Non-spice counts are multiplied by 1000 before the unit is chosen, so 0.25 becomes
            // 250 g and 2.5 becomes 2500, shown as 2.5 kg. Spice counts and ignored ones are shown
            // as they are.
            if(!spice && !ignoreNotSpiceMultiply)
            {
                physicalAmount *= 1000;
            }

            if(physicalAmount < 1)
            {
                countLocalized = "<1" + separator + Localization.Get("quantity_g");
            }
            else if(physicalAmount < 1000)
            {
                countLocalized = physicalAmount.ToString("F0") + separator + Localization.Get("quantity_g");
            }
            else
            {
                countLocalized = (physicalAmount * 0.001f).ToString("F1") + separator + Localization.Get("quantity_kg");
            }
        }
        
        return countLocalized;
    }

    public static string ProductQuantityToString(float quantity, ProductQuantityType quantityType, int precision = 0)
    {
        // Once the value is divided for kg or l, precision is raised to at least 1, so 1500 with
        // precision 0 prints 1.5. Types other than GKg and MlL get no unit, and the number and
        // unit are joined without a space.
        precision = Mathf.Clamp(precision, 0, 3);
        string returnResult = string.Empty;
        bool addSuffix = false;
        if(quantity >= 1000f)
        {
            addSuffix = true;
            precision = Mathf.Clamp(precision, 1, 3);
            returnResult += (quantity / 1000f).ToString(string.Format("F{0}", precision));
        }
        else
            returnResult += quantity.ToString(string.Format("F{0}", precision));
        switch(quantityType)
        {
            case ProductQuantityType.GKg:
                returnResult += addSuffix ? Localization.Get("quantity_kg") : Localization.Get("quantity_g");
                break;
            case ProductQuantityType.MlL:
                returnResult += addSuffix ? Localization.Get("quantity_l") : Localization.Get("quantity_ml");
                break;
        }
        return returnResult;
    }

    /// <summary>
    /// Returns only the number and hands the unit back through suffix, e.g. 2500 as fluid gives
    /// "2.5" with the l text. There is no "&lt;1" case, and spice is not read.
    /// </summary>
    public static string GetProductCountString(out string suffix, float Count, bool fluid = false, bool spice = false)
    {
        string countLocalized = "";
        if(Count < 1000)
        {
            countLocalized = Count.ToString("F0");
            suffix = Localization.Get(fluid ? "quantity_ml" : "quantity_g");
        }
        else
        {
            countLocalized = (Count * 0.001).ToString("F1");
            suffix = Localization.Get(fluid ? "quantity_l" : "quantity_kg");
        }
        return countLocalized;
    }

    /// <summary>
    /// When frames is 0 or less, alpha is set on the coroutine's first step.
    /// </summary>
    public static IEnumerator ShowGroupAfterFrames(CanvasGroup group, int frames = 1)
    {
        for(int i = 0; i < frames;i++)
        {
            yield return null;
        }
        group.alpha = 1f;
    }

    /// <summary>
    /// At x = π/2 this cubic returns about 0.943.
    /// </summary>
    public static float SinTaylor3(float x)
    {
        x *= 0.90099f;      //Just value to match better to sin(x)
        return -x * x * x * 0.16666667f + x;    //x-x^3/6
    }
    /// <summary>
    /// The fifth- and seventh-order truncated series here and below track sin near 0 and drift away
    /// as |x| grows.
    /// </summary>
    public static float SinTaylor5(float x)
    {
        return x * x * x * x * x * 0.00833333333f - x * x * x * 0.16666667f + x;    //x+x^5/120-x^3/6
    }
    public static float SinTaylor7(float x)
    {
        return -x * x * x * x * x * x * x * 0.000198412698f + x * x * x * x * x * 0.00833333333f - x * x * x * 0.16666667f + x;
    }

    /// <summary>
    /// Maps 0..1 to 0..1 with zero slope at both ends; t = 0.5 gives sin(π/4)² = 0.5.
    /// </summary>
    public static float SinSquare01(float t)
    {
        float asd = Mathf.Sin(t * Mathf.PI * 0.5f);
        return asd * asd;
    }

    public static float SinSquare01WithMargin(float t, float margin)
    {
        return SinSquare01WithMargins(t, margin, margin);
    }

    public static float SinSquare01WithMargins(float t, float marginLeft, float marginRight)
    {
        float asd = Sin01WithMargins(t, marginLeft, marginRight);
        return asd * asd;
    }

    public static float SinPow01WithMargins(float t, float pow = 0.6f, float marginLeft = 0f, float marginRight = 0.2f)
    {
        // With the defaults the curve is 1 from t = 0.8 on, and the 0.6 power lifts the middle,
        // e.g. t = 0.4 gives sin(π/4)^0.6 ≈ 0.81.
        return Mathf.Pow(Sin01WithMargins(t, marginLeft, marginRight), pow);
    }

    public static float Sin01(float t)
    {
        return Mathf.Sin(t * Mathf.PI * 0.5f);
    }

    public static float Sin01WithMargin(float t, float margin)
    {
        return Sin01WithMargins(t, margin, margin);
    }

    /// <summary>
    /// Returns 0 before marginLeft and 1 after 1 - marginRight. Between those it is sin of a phase
    /// running from 0 to PI/2 across the span between the margins.
    /// </summary>
    public static float Sin01WithMargins(float t, float marginLeft, float marginRight)
    {
        if(t < marginLeft)
        {
            return 0;
        }
        else if(t > 1 - marginRight)
        {
            return 1;
        }
        // e.g. margins of 0.2 and 0.2 leave a span of 0.6, so t = 0.5 sits halfway and gives
        // sin(π/4) ≈ 0.707.
        float realLenght = 1 - marginLeft - marginRight;
        return Mathf.Sin((t - marginLeft) / realLenght * Mathf.PI * 0.5f);
    }

    public static float CosSquare01(float t)
    {
        float asd = Mathf.Cos(t * Mathf.PI * 0.5f);
        return asd * asd;
    }

    public static float Cos01(float t)
    {
        return Mathf.Cos(t * Mathf.PI * 0.5f);
    }

    /// <summary>
    /// Turns a temperature into a band value from 0 to 3 that blends smoothly across the boundaries
    /// at 5, 22 and 50. The blend half-width is 5, or 12 once t is above 30.
    /// </summary>
    public static float GetFuzzyTemperatureRange(float t)
    {
        float marginSize = 5f;
        if(t > 30f)
        {
            marginSize = 12f;
        }
        if(t < 5 - marginSize)
        {
            return 0;
        }
        else if(t > 50 + marginSize)
        {
            return 3;
        }

        float[] diffs = { t - 5f, t - 22f, t - 50f };
        for(int i = 0; i < diffs.Length; i++)
        {
            // Inside a boundary's margin the result moves from i to i+1, passing i+0.5 at the
            // boundary, and the 0.6 power makes it change fastest there. e.g. t = 24: diff 2 over
            // margin 5 gives 0.4^0.6 ≈ 0.58, so the result is about 1.79.
            if(Mathf.Abs(diffs[i]) < marginSize)
            {
                float tempSign = diffs[i] / marginSize;
                float tempAbs = Mathf.Abs(diffs[i] / marginSize);
                float signValue = (tempSign >= 0.0f ? 1 : -1);
                return i + 0.5f + signValue * Mathf.Pow(tempAbs, 0.6f) * 0.5f;
            }
        }
        // Outside every margin, the integer range from ProductPart is used.
        return (int)ProductPart.GetTemperatureRange(t);
    }

    public static float GetNormalizedPositionOnListScroll(int index, int listCount)
    {
        // Index 0 maps to 1 and the last index to 0, e.g. index 2 of 5 gives 1 - 2/4 = 0.5. Lists
        // of 0 or 1 items give 1 without dividing.
        return 1f - (listCount <= 1 ? 0 : (float)index / (listCount - 1));
    }

    /// <summary>
    /// Unlike Mathf.Sign, which returns 1 for 0, this returns 0 for 0.
    /// </summary>
    public static float GetSignOrZero(float f)
    {
        if(f > 0)
            return 1;
        if(f < 0)
            return -1;
        return 0;
    }

    public static IEnumerator ActionAfterSeconds(System.Action action, float time)
    {
        // This wait uses scaled time, so it stalls while Time.timeScale is 0; the Realtime variant
        // below does not.
        yield return new WaitForSeconds(time);
        action.Invoke();
    }

    public static IEnumerator ActionAfterSecondsRealtime(System.Action action, float time)
    {
        yield return new WaitForSecondsRealtime(time);
        action.Invoke();
    }

    public static IEnumerator ShowCanvasGroupInTime(CanvasGroup cg, float time)
    {
        // The fade starts from the current alpha, so a partly visible group finishes sooner;
        // interactable is set only after alpha is pinned to 1.
        float w = cg.alpha;
        while(w <= 1f)
        {
            cg.alpha = w;
            yield return null;
            w += Time.unscaledDeltaTime / time;
        }
        cg.alpha = 1f;
        cg.interactable = true;
    }

    public static IEnumerator MoveFill(Image image, float startFill, float endFill, float speed = 0.7f)
    {
        float f = 0f;
        while(f <= 1f)
        {
            image.fillAmount = Mathf.Lerp(startFill, endFill, Sin01(f));
            yield return null;
            // With the default speed of 0.7 the fill takes about 1.43 s; the last line snaps to
            // endFill.
            f += Time.unscaledDeltaTime * speed;
        }
        image.fillAmount = endFill;
    }
    public static void SetAlpha(this UnityEngine.UI.Graphic graphic, float value)
    {
        // Color is a struct, so it is copied, changed and assigned back; setting graphic.color.a
        // directly would not compile.
        Color c = graphic.color;
        c.a = value;
        graphic.color = c;
    }
    
    public static string FixNewLineSigns(this string source)
    {
        // The verbatim @"\n" matches a backslash followed by n, not a newline. Each piece is
        // trimmed, so spaces around the marker are dropped.
        string[] splitted = source.Split(new string[]{@"\n"}, StringSplitOptions.None);
        for(int i = 0; i < splitted.Length; i++)
        {
            splitted[i] = splitted[i].Trim();
        }
        return string.Join("\n", splitted);
    }

    public static string FormatPriceWithSpaces(float price)
    {
        StringBuilder stringBuilder = new StringBuilder();

        string priceStr = price.ToString("F0");
        for(int i = 0; i < priceStr.Length; i++)
        {
            if(i != 0)
            {
                // A space goes before each digit whose count of remaining digits is a multiple of
                // 3, so 1234567 becomes "1 234 567".
                if((priceStr.Length - i) % 3 == 0)
                {
                    stringBuilder.Append(' ');
                }
            }
            stringBuilder.Append(priceStr[i]);
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Empty and Locked share BlockPicking, and BemarNotEmpty and CantAddAnyProductToBemar share
    /// one cursor.
    /// </summary>
    private static readonly Dictionary<Pizza.PizzaMachineError, CustomCursor> cursors = new Dictionary<Pizza.PizzaMachineError, CustomCursor>()
    {
        { Pizza.PizzaMachineError.None, CustomCursor.SwitchButton },
        { Pizza.PizzaMachineError.Working, CustomCursor.PizzaMachineWorking },
        { Pizza.PizzaMachineError.Empty, CustomCursor.BlockPicking },
        { Pizza.PizzaMachineError.NoBemar, CustomCursor.PizzaCantPushButtonNoBemar },
        { Pizza.PizzaMachineError.BemarNotEmpty, CustomCursor.PizzaCantPushButtonBemarNotEmpty },
        { Pizza.PizzaMachineError.CantAddAnyProductToBemar, CustomCursor.PizzaCantPushButtonBemarNotEmpty },
        { Pizza.PizzaMachineError.Locked, CustomCursor.BlockPicking}
    };

    public static CustomCursor GetCustomCursorForPizzaMachineError(Pizza.PizzaMachineError error)
    {
        List<Pizza.PizzaMachineError> errors = new List<Pizza.PizzaMachineError>();

        foreach (Pizza.PizzaMachineError value in Enum.GetValues(typeof(Pizza.PizzaMachineError)))
        {
            errors.Add(value);
        }

        // error is treated as a set of flags and values are tried from highest to lowest, so the
        // highest set flag with a cursor wins. If None is 0, HasFlag is always true for it, which
        // makes it the last fallback.
        errors = errors.OrderByDescending(e => e).ToList();
        
        foreach (Pizza.PizzaMachineError errorFlag in errors)
        {
            if (error.HasFlag(errorFlag) && cursors.TryGetValue(errorFlag, out CustomCursor cursor))
            {
                return cursor;
            }
        }
        return CustomCursor.None;
    }
}
