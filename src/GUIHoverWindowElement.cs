/*
 * Displays one product row in a hover window: its name, count, icon and a two-stage thermal bar.
 * Fill binds a ProductGroup and shows the row. Update then calls Refresh every frame, so the row
 * follows changes to Count, ProductParts or Mixture made by the owner. Refresh sets the name (with
 * a special case while baking batter), the count and the icon. For non-spice products it hands off
 * to UpdateThermal, which turns the weighted goodness into green and red fill widths and can start
 * a one-shot blink. IsFree maps to the GameObject's active state, so a pool can treat hidden rows
 * as reusable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class GUIHoverWindowElement : MonoBehaviour
{
    [SerializeField] TMP_Text       productName;
    [SerializeField] TMP_Text       productCount;
    [SerializeField] Sprite         genericIconSprite;
    [SerializeField] GameObject     thermalSlider;
    [SerializeField] Image          icon;
    [SerializeField] Image          thermalRim;
    [SerializeField] RectTransform  greenFillRect;
    [SerializeField] RectTransform  redFillRect;
    [SerializeField] Image          greenBlinkingBar;
    [SerializeField] float          blinkingOscillationTime;
    [SerializeField] Color          greenColor;
    [SerializeField] Color          redColor;
    /// <summary>
    /// Each text longer (counted in chars) than CutTextAfterChars will be cut with ...
    /// </summary>
    [SerializeField] bool cutText;
    /// <summary>
    /// Also used as the cut length: a name at or above this many characters keeps its first
    /// cutTextAfterChars - 4 characters, followed by "...".
    /// </summary>
    [SerializeField, Range(8, 25)] int cutTextAfterChars;
    [SerializeField] ContentSizeFitter myContentFitter;
    [SerializeField] bool ignoreNotSpiceMultiply;

    /// <summary>
    /// Null means the row shows nothing product-related. Refresh then only grays the rim.
    /// </summary>
    ProductGroup group;

    public List<ProductPart> ProductParts { get; set; }
    public ProductPartStats  Mixture       { get; set; }
    /// <summary>
    /// A free row is simply an inactive GameObject, so setting IsFree = false re-enables Update and
    /// therefore the per-frame Refresh.
    /// </summary>
    public bool              IsFree
    {
        get { return !gameObject.activeSelf; }
        set { gameObject.SetActive(!value); }
    }
    public bool AutoUpdateSize
    {
        set { myContentFitter.enabled = value; }
    }
    /// <summary>
    /// Reads the width of the content fitter's RectTransform. SetContentWidth writes the same
    /// width, so rows can be aligned to a common width.
    /// </summary>
    public float BarWidth
    {
        get { return myContentFitter.GetComponent<RectTransform>().sizeDelta.x; }
    }
    public Image  Icon
    {
        get { return icon; }
    }

    public TMP_Text ProductName
    {
        get { return productName; }
    }

    public TMP_Text ProductCount
    {
        get { return productCount; }
    }

    public float Count { get; set; }
    /// <summary>
    /// Holds int.MinValue when Fill received null. The batter check and the localization key use
    /// it.
    /// </summary>
    int          ProductID { get; set; }

    Coroutine blinkingRoutine;

    void Awake()
    {
        Count = 0f;
    }

    void OnDisable()
    {
        // Deactivation stops running coroutines, so the handle is cleared to let the blink start again.
        blinkingRoutine = null;
    }

    // Update is called once per frame
    void Update()
    {
        Refresh();
    }

    public void Fill(ProductGroup p)
    {
        IsFree  = false;
        group     = p;
        // ProductID is cached here so FNS and HandleSettingName do not need to dereference group.
        ProductID = p != null ? p.id : int.MinValue;
        Refresh();
    }

    /// <summary>
    /// With parts present, returns the mass-weighted average of each part's summed per-type visual
    /// goodness. For example, parts of mass 1 and 3 whose per-type sums are 40 and 80 give (40*1 +
    /// 80*3) / 4 = 70. With no parts (null or empty), it falls back to the mixture's unweighted
    /// sum, or 0 when there is no mixture either.
    /// </summary>
    public float GetThermalGoodness()
    {
        if (ProductParts == null)
        {
            if (Mixture != null)
            {
                return GetMixtureThermalGoodness();
            }

            return 0.0f;
        }

        if (ProductParts.Count() == 0)
        {
            if (Mixture != null)
            {
                return GetMixtureThermalGoodness();
            }

            return 0.0f;
        }

        float goodnesAmountSum = 0.0f;
        float massSum = 0.0f;
        
        foreach (ProductPart part in ProductParts)
        {
            float mass = part.GetMass();
            foreach (GoodnesType t in GoodnessTypes.Array)
            {
                goodnesAmountSum += part.stats.thermalGoodness.GetAverageVisualValue(t) * mass;
            }
            massSum += mass;
        }
            
        goodnesAmountSum /= massSum;

        return goodnesAmountSum;
    }

    /// <summary>
    /// Adds up the average visual value over every goodness type, with no mass weighting. Callers
    /// reach it only when Mixture is non-null.
    /// </summary>
    float GetMixtureThermalGoodness()
    {
        float goodnesAmountSum = 0.0f;
        
        foreach (GoodnesType t in GoodnessTypes.Array)
        {
            goodnesAmountSum += Mixture.thermalGoodness.GetAverageVisualValue(t);
        }

        return goodnesAmountSum;
    }

    /// <summary>
    /// Goodness from 0 to 100 fills the green bar, and the part from 100 to 200 fills the red bar.
    /// For example, 150 gives green 1.0 and red 0.5, which colours the rim red. Values are clamped,
    /// so anything at or above 200 shows both bars full.
    /// </summary>
    public void UpdateThermal()
    {
        float goodness      = GetThermalGoodness();
        float greenBarWidth = Mathf.Clamp(goodness, 0.0f, 100.0f) * 0.01f;
        float redBarWidth   = Mathf.Clamp(goodness - 100.0f, 0.0f, 100.0f) * 0.01f;

        greenFillRect.anchorMax = new Vector2(greenBarWidth, greenFillRect.anchorMax.y);
        redFillRect.anchorMax   = new Vector2(redBarWidth, redFillRect.anchorMax.y);

        // Green is full and red is empty only when goodness is exactly 100 after clamping. A blink
        // starts only then, and only if none is already running.
        if (greenBlinkingBar != null && greenBarWidth == 1f && redBarWidth == 0f && blinkingRoutine == null)
        {
            blinkingRoutine = StartCoroutine(BlinkingCoroutine());
        }

        if (thermalRim != null)
        {
            thermalRim.color = redBarWidth > 0 ? redColor : greenColor;
        }
    }

    /// <summary>
    /// Fades the blinking bar's alpha from 0 up to 1 over half of blinkingOscillationTime, then
    /// runs a second loop that lerps back toward 0. It ends fully transparent and clears the handle
    /// so a later UpdateThermal can start another blink.
    /// </summary>
    IEnumerator BlinkingCoroutine()
    {
        float timeLeft = 0f;

        // Time advances after the yield, so the first frame always uses alpha 0.
        while (timeLeft <= blinkingOscillationTime / 2f)
        {
            Color modifiedColor = greenBlinkingBar.color;
            modifiedColor.a       = Mathf.Lerp(0f, 1f, timeLeft / (blinkingOscillationTime / 2f));
            greenBlinkingBar.color = modifiedColor;
            yield return null;
            timeLeft += Time.deltaTime;
        }
        
        timeLeft = 0f;
        
        while (timeLeft <= blinkingOscillationTime)
        {
            Color modifiedColor = greenBlinkingBar.color;
            modifiedColor.a       = Mathf.Lerp(1f, 0f, timeLeft / (blinkingOscillationTime / 2f));
            greenBlinkingBar.color = modifiedColor;
            yield return null;
            timeLeft += Time.deltaTime;
        }
        
        greenBlinkingBar.color = new Color(1f, 1f, 1f, 0f);

        blinkingRoutine = null;
    }

    /// <summary>
    /// Called every frame from Update as well as from Fill. The early return with no group leaves
    /// the name, count and icon as they were last set.
    /// </summary>
    public void Refresh()
    {
        if (group == null)
        {
            if (thermalRim != null)
            {
                thermalRim.color = Color.gray;
            }

            return;
        }

        HandleSettingName();

        productCount.text = PrepareValueToAssign();

        // Spice rows hide the thermal slider and end with a gray rim instead of bar values.
        bool showThermalBars = !group.type.Is(ProductType.Spice);

        if (thermalSlider != null)
        {
            thermalSlider.SetActive(showThermalBars);
        }

        if (icon != null)
        {
            // Falls back to the generic sprite when the group has no icon. The image is disabled
            // when neither sprite exists.
            icon.sprite  = group.icon ?? genericIconSprite;
            icon.enabled = (icon.sprite != null);
        }

        // Returns early so the gray rim below applies only when thermal bars are hidden or their
        // fill rects are unassigned.
        if (showThermalBars && greenFillRect != null && redFillRect != null)
        {
            UpdateThermal();
            return;
        }

        if (thermalRim != null)
        {
            thermalRim.color = Color.gray;
        }
        
        return;

        // FNS may already have set the name. In that case the localized product name is skipped,
        // but cutting still applies.
        void HandleSettingName()
        {
            productName.gameObject.SetActive(true);

            if (!FNS())
            {
                productName.text = Localization.Get("product_" + ProductID);
            }

            // Example: with cutTextAfterChars 10, a 12-character name keeps 6 characters plus
            // "...", giving 9 characters in total.
            if (productName.text.Length >= cutTextAfterChars && cutText)
            {
                productName.text = productName.text.Substring(0, cutTextAfterChars - 4) + "...";
            }
        }
    }

    /// <summary>
    /// Liquids and spices have their count rounded up before formatting, so 2.3 is shown as 3.
    /// Other types pass the raw float.
    /// </summary>
    protected virtual string PrepareValueToAssign()
    {
        string productCountString;
        if (group.type.Is(ProductType.Liquid) || group.type.Is(ProductType.Spice))
        {
            productCountString = PresentationUtils.GetProductCountString(group, Mathf.Ceil(Count), "", ignoreNotSpiceMultiply);
        }
        else
        {
            productCountString = PresentationUtils.GetProductCountString(group, Count, "", ignoreNotSpiceMultiply);
        }
        
        return productCountString;
    }

    /// <summary>
    /// The content fitter is switched off first. Otherwise it would overwrite the width set here on
    /// its next layout pass.
    /// </summary>
    public void SetContentWidth(float width)
    {
        AutoUpdateSize          = false;
        RectTransform prodFit = myContentFitter.transform as RectTransform;
        prodFit.sizeDelta = new Vector2(width, prodFit.sizeDelta.y);
    }

    public void SetParent(Baking.GUI.Hovers.ContainerHover containerHover)
    {
        transform.parent = containerHover.transform;
    }

    /// <summary>
    /// Applies only while the game state has the Baking flag and this row is the batter product. It
    /// then names the row after the dough component of the recipe that best matches
    /// Mixture.takenFlavours, which requires Mixture to be set. It returns true so
    /// HandleSettingName does not replace the name.
    /// </summary>
    bool FNS()
    {
        if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Baking) && ProductID == Game.Configurations.Baking.Common.BatterID)
        {
            int mostProbable     = Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(Mixture.takenFlavours);
            int salsaComponentID = Game.Configurations.Baking.Recipes.GetDoughComponent(mostProbable);

            // -1 means no dough component was found for the evaluated recipe, so the name falls
            // back to the product key string.
            if (salsaComponentID != -1)
            {
                productName.text = Baking.BakingRecipeComponent.prefix + salsaComponentID;
            }
            else
            {
                productName.text = "product_" + ProductID;
            }

            return true;
        }

        return false;
    }
}
