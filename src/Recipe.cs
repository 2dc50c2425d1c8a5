/*
 * Recipe is a ScriptableObject asset that describes a dish as an ordered list of component
 * entries. From those entries it derives its pricing, fame gain, unlock cost, timing and a
 * hash-based ID. Most economic values are computed lazily and cached in serialized fields, where
 * -1 means "not computed yet", so an inspector value other than -1 overrides the formula and the
 * first read fixes the result. GetInstance makes runtime copies that carry a global id and default
 * RecipeModifiers. For JSON, BeforeSerialize builds a list of component IDs and refreshes the ID,
 * and AfterDeserialize resolves those IDs back into component data through RecipesManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using WI;

[CreateAssetMenu(fileName = "Recipe", menuName = "CS/Recipe", order = 114)]
public class Recipe : ScriptableObjectExtended<Recipe>, JsonSerializable
{

    /// <summary>
    /// Fame level the player needs to unlock the recipe. It also raises Markup, Labour and
    /// UnlockCost and shortens CalculatedEstimatedTime; for example, each point adds 3 to Markup.
    /// </summary>
    public int UnlockFame;
    public int expAddQualityThreshold;
    [SerializeField]
    private int _id;
    [SerializeField][JsonIgnore]
    private bool _isOfficialRecipe;
    [SerializeField]
    private string _recipeCreator;
    [SerializeField]
    private string _workShopName;
    [SerializeField][JsonIgnore]
    private bool _isBaseGameRecipe;
    [JsonIgnore]
    private int _generatedID;
    public Recipes.RecipeDifficulty RecipeDifficulty;
    public Recipes.RecipePackage RecipePackageType;
    [SerializeField]
    private float baseFameGain;

    [SerializeField]
    private int cookingPointsGained = -1;

    public int UpgradeID = -1; // ID -1 if there is no upgrade
    public int UpgradeTier = 1;

    [SerializeField]
    private int unlockCost = -1;
    [SerializeField]
    private float fastTime = -1;

    [SerializeField] [JsonProperty] private float workloadIntensity = -1;

    [JsonIgnore]
    public bool HasLeaderboard = true;

    [JsonIgnore] [HideInInspector] public bool IsJurorRecipe = false;

    /// <summary>
    /// With -1, EstimatedTimeRAW uses CalculatedEstimatedTime. The setters of EstimatedTimeRAW and
    /// EstimatedTime store any other value here.
    /// </summary>
    [SerializeField]
    private float estimatedTimeOverride = -1;

    /// <summary>
    /// Component IDs and weights kept for JSON. ComponentsIds fills this from componentsData, and
    /// EnsureComponentsAreSet turns it back into componentsData.
    /// </summary>
    private List<Recipes.RecipeComponentJasonData> componentsJsonData = new List<Recipes.RecipeComponentJasonData>();

    [JsonIgnore]
    public List<Recipes.RecipeComponentData> componentsData = new List<Recipes.RecipeComponentData>();

    [JsonIgnore] private Sprite MyImage;

    [SerializeField]
    private float profit = -1;

    [HideInInspector] [JsonIgnore]
    public int globalId;

    [HideInInspector] [JsonIgnore] public float currentTime = 0;
    
    [HideInInspector] [JsonIgnore] public RecipeModifiers recipeModifiers;
    [HideInInspector] [JsonIgnore] public Recipes.RecipeTimeStage timeStage;
    
    [HideInInspector] [JsonIgnore] public bool duringCheckout = false;
    
    
        public float Profit
        {
            get
            {
                if (profit == -1)
                {
                    // Servings are capped at 2, and 2 is used when no component has a serving
                    // count other than 1. Example: AskingPrice 10, FoodCost 4 and MinServing -1
                    // give (10 * 2 - 4) / 2 = 8.
                    float minServing = MinServing != -1 ? Mathf.Min(2, MinServing) : 2;
                    profit = ((AskingPrice * minServing) - FoodCost) / minServing;
                }

                return profit;
            }
            private set { profit = value; }
        }
        
        private int MaxRecipeUpgradeTier
        {
            get
            {
                // Falls back to searching the scene when the singleton is unset. If no manager is
                // found, the recipe's own tier is returned.
                RecipesManager recipesManager = LanleTix.TemporalSingleton<RecipesManager>.Me;
                if (recipesManager == null)
                    recipesManager = UnityEngine.Object.FindObjectOfType<RecipesManager>();
                if (recipesManager != null)
                {
                    // Follows the UpgradeID chain through the manager's templates until it reaches
                    // one without an upgrade, whose tier is the maximum. Example: tier 1 pointing
                    // at a tier 2 template with UpgradeID -1 gives 2.
                    return UpgradeID == -1 ? UpgradeTier : recipesManager.GetRecipeTemplate(UpgradeID).MaxRecipeUpgradeTier;
                }

                return UpgradeTier;
            }
        }
        
        public bool IsBaseTier
        {
            get => UpgradeTier == 1;
        }
        
        public float BaseFameGain
        {
            get
            {
                if (baseFameGain == -1)
                {
                    // The formula reads UnlockCost, which reads BaseFameGain again while
                    // unlockCost is still -1. Setting 0 first makes that nested read return 0
                    // instead of re-entering this branch without end. An UnlockCost computed
                    // during that nested read therefore uses 0 for fame gain.
                    baseFameGain = 0;
                    // DishWork / 1000 is float division. The unlock factor (1 + min(UnlockCost *
                    // 2, 6)) / 7 reaches 1 once UnlockCost is 3 or more; UnlockCost 1 gives 3/7.
                    // The last tier of an upgrade chain gets an extra 1.125.
                    baseFameGain = DishWork / 1000 * Complexity / 100 * ((1 + Mathf.Min(UnlockCost * 2, 6)) / 7f) * UpgradeTier * (UpgradeTier == MaxRecipeUpgradeTier ? 1.125f : 1);
                }

                return baseFameGain;
            }
            private set { baseFameGain = value; }
        }
        
        private float FoodCost {
            get
            {
                // Sums over a fresh list built by components, so an empty recipe costs 0.
                return components.Sum(d => d.FoodCost);
            }
        }

        private float AskingPrice {
            get
            {
                return AdjustedCost + Markup;
            }
        }

        private float MinServing
        {
            get
            {
                // Serving counts of exactly 1 are ignored. For example, servings 1, 4, 3 give 3,
                // while all-1 servings or no components give -1, which callers treat as "use the
                // default divisor".
                var servings = components.Select(d => d.servings).Where(p => p != 1);

                List<float> servingsList = servings.ToList();
                return servingsList.Count > 0 ? servingsList.Min() : -1f;
            }
        }

        private float AdjustedCost {
            get
            {
                // The divisor is MinServing capped at 2.3, or 2.3 when MinServing is -1. Example:
                // FoodCost 4, Labour 0.6 and MinServing 4 give 4.6 / 2.3 = 2.
                return (FoodCost + Labour) / (MinServing != -1 ? Mathf.Min(2.3f, MinServing) : 2.3f);
            }
        }

        private float Markup {
            get
            {
                // Example: UnlockFame 2 and AdjustedCost 5 give 4 + 6 + floor(2.5) = 12.
                return 4 + (UnlockFame * 3) + Mathf.Floor(0.5f * AdjustedCost);
            }
        }

        private float Labour {
            get
            {
                // UnlockFame / 10 is integer division, so the multiplier steps: fame 0 to 9 gives
                // 1, and fame 10 to 19 gives 2. Example: DishWork 400 at fame 5 gives 0.4.
                return DishWork * 0.001f * (1 + (UnlockFame / 10));
            }
        }

        private float DishWork {
            get
            {
                // FastTime minus the longest component free time, scaled by 20. For example, 30
                // and 10 give 400.
                return (FastTime - FreeTime) * 20;
            }
        }
        
        public float WorkloadIntensity
        {
            get
            {
                if (workloadIntensity == -1)
                    workloadIntensity = (FastTime - FreeTime) / EstimatedTimeRAW * 20;

                return workloadIntensity;
            }
            private set { workloadIntensity = value; }
        }

        public int UnlockCost {
            get
            {
                if (unlockCost == -1)
                    unlockCost = Mathf.FloorToInt((5 + UnlockFame) * ((Profit + BaseFameGain) / 50f) * 5f * ((0.5f + UpgradeTier) / 2));

                return unlockCost;
            }
            private set { unlockCost = value; }
        }
        
        public int CookingPointsGained
        {
            get
            {
                if (cookingPointsGained == -1)
                    cookingPointsGained = UnlockCost / 3;
                
                return cookingPointsGained;
            }
            private set { cookingPointsGained = value; }
        }
        
        public float Complexity
        {
            get
            {
                return components.Sum(d => d.complexity);
            }
        }

        public float FastTime
        {
            get
            {
                if (fastTime == -1)
                    fastTime = components.Sum(d => d.fastestTime);

                return fastTime;
            }
            set => fastTime = value;
        }

        public float FreeTime
        {
            get
            {
                // Max throws InvalidOperationException when there are no components. DishWork and
                // everything built on it therefore need at least one component.
                return components.Max(d => d.freeTime);
            }
        }

    [JsonIgnore]
        public string RecipeCreator {
        get
            {
                // Official recipes report a fixed creator name instead of the stored
                // _recipeCreator.
                return _isOfficialRecipe ? "FenraLix" : _recipeCreator;
            }
        }
        
        [JsonIgnore]
        public bool BaseGameRecipe {
            get { return _isBaseGameRecipe; }
        }

        [JsonIgnore]
    public string JsonPrefix => "r";

    [JsonIgnore]
    public int JsonID => GeneratedID;

        [JsonIgnore]
        public int GeneratedID {
            get {
                if (_generatedID == 0) GenerateID();
                return _generatedID;
            }
        }
        
        [JsonIgnore]
        public int ID
        {
            get
            {
                // Recipes without an explicit _id are identified by their hash. This ID is also
                // the asset name that image loads.
                if (_id == 0)
                    return GeneratedID;
                return _id;
            }
            set => _id = value;
        }


        private float CalculatedEstimatedTime
        {
            get
            {
                // Example: FastTime 50 and UnlockFame 5 give ceil(50 * 1.6 * 1.0) = 80. Each fame
                // point lowers the factor by 0.1, from 1.5 at fame 0.
                return Mathf.Ceil((FastTime * 1.6f) * ((15 - UnlockFame) * 0.1f));
            }
        }

        public float EstimatedTimeRAW {
            get
            {
                if (estimatedTimeOverride != -1)
                    return estimatedTimeOverride;

                return CalculatedEstimatedTime;
                
            }
            set { estimatedTimeOverride = value; }
        }

        [JsonIgnore]
        public bool ShouldDiscardNotification { get; set; }

        [JsonIgnore]
        public float EstimatedTime
        {
            get
            {
                // The skill multiplier is applied only on read. The setter stores the value
                // unscaled in the override, so with the skill active a written value reads back
                // multiplied.
                if (SkillSystem.TryGetSkillStatic<LongerRecipeTime>(out LongerRecipeTime longerRecipeTime))
                    return EstimatedTimeRAW * longerRecipeTime.GetMultiplier();
                else
                    return EstimatedTimeRAW;
            }
            set { EstimatedTimeRAW = value; }
        }

        [HideInInspector]
        [JsonIgnore]
        public Sprite image
        {
            get
            {
                if (MyImage != null)
                    return MyImage;

                // A null load result is not cached, so the load is retried on the next read.
                MyImage = Game.AssetBundles.LoadAsset<Sprite>(AssetBundleType.DISHRENDERS, ID.ToString());
                return MyImage;
            }
        }

        [JsonIgnore]
        public bool IsCancelable { get; set; }
        
        [JsonIgnore]
        public bool IsInOvertime => timeStage == Recipes.RecipeTimeStage.OVERTIME;
        
        [HideInInspector] [JsonIgnore] public bool overtimeAllowed
        {
            // A recipe without modifiers allows overtime.
            get => recipeModifiers == null || recipeModifiers.overtime;
        }

        /// <summary>
        /// Measured against the unscaled estimate, so the skill multiplier from EstimatedTime does
        /// not apply here.
        /// </summary>
        [JsonIgnore]
        public float RemainingTime => EstimatedTimeRAW - currentTime;

        [JsonIgnore]
    private List<Recipes.RecipeComponentJasonData> ComponentsIds {
        get
        {
            // Built only while the list is empty. Later changes to componentsData are not copied
            // in.
            if (componentsJsonData.Count == 0)
            {
                foreach (Recipes.RecipeComponentData recipeComponentData in componentsData)
                {
                    componentsJsonData.Add(new Recipes.RecipeComponentJasonData()
                    {
                        componentID = recipeComponentData.componentData.GeneratedID,
                        componentQualityWeight = recipeComponentData.componentQualityWeight
                    });
                }
            }

            return componentsJsonData;
        }
    }

    [JsonIgnore]
    public List<Recipes.DishComponentData> components =>
        componentsData.Select(d => d.componentData).ToList();
    

        public string GetContentID() {
            return Game.Configurations.Common.Recipes.GetRecipeContentID(this);
        }
        
        public void MoveComponentUp(int index)
        {
            // Index 0 has no previous entry and stays in place.
            if (index > 0)
            {
                Recipes.RecipeComponentData temp = componentsData[index - 1];
                componentsData[index - 1] = componentsData[index];
                componentsData[index] = temp;
            }
        }

        public void MoveComponentDown(int index)
        {
            // The last index has no following entry and stays in place.
            if (index < componentsData.Count - 1)
            {
                Recipes.RecipeComponentData temp = componentsData[index + 1];
                componentsData[index + 1] = componentsData[index];
                componentsData[index] = temp;
            }
        }

        public void SetRecipeComponentWeight(int componentID, float weightValue)
        {
            // Matches on the component's GeneratedID and changes only the first match. An unknown
            // ID does nothing.
            Recipes.RecipeComponentData recipeComponentData =
                componentsData.FirstOrDefault(d => d.componentData.GeneratedID == componentID);
            if (recipeComponentData != null) recipeComponentData.componentQualityWeight = weightValue;
        }

        public float GetRecipeComponentWeight(int componentID)
        {
            Recipes.RecipeComponentData recipeComponentData =
                componentsData.FirstOrDefault(d => d.componentData.GeneratedID == componentID);
            // An unknown ID reads as weight 0.
            if (recipeComponentData != null)
                return recipeComponentData.componentQualityWeight;
            else return 0f;
        }

        public List<int> GetRecipeNeededProducts(bool includePossible = true, params ProductType[] excludedProductTypes)
        {
            List<int> shoppingList = new List<int>();

            foreach (Recipes.DishComponentData dishComponent in components)
            {
                // Null entries are skipped, and Distinct below drops products that several
                // components reference.
                if (dishComponent != null)
                {
                    shoppingList.AddRange(dishComponent.GetReferedProducts(includePossible, excludedProductTypes));
                }
            }

            return shoppingList.Distinct().ToList();
        }

        public bool DoesContainProduct(int productId)
        {
            foreach (Recipes.DishComponentData dishComponent in components)
            {
                // Checks only each component's quality requirement product IDs and returns on the
                // first match.
                foreach (DishComponentQualityRequirements qualityRequirement in dishComponent.qualityRequirements)
                {
                    if (qualityRequirement.productID == productId)
                        return true;
                }
            }
            return false;
        }
        
        // Generuj ID
        public int GenerateID()
        {
            StringBuilder sb = new StringBuilder();
            // Arguments are evaluated left to right. CookingPointsGained and UnlockCost are read
            // before baseFameGain, and computing them fills the cached baseFameGain and profit
            // fields, so the raw fields are formatted after they are set. Any change to these
            // values, the asset name or the component order changes the ID.
            sb.AppendFormat("{0}{1}{2}{3}{4}{5}{6}{7}{8}", CookingPointsGained, UpgradeID, UpgradeTier, UnlockCost, UnlockFame, expAddQualityThreshold, Profit, baseFameGain, name);
            
            foreach (var d in components)
            {
                sb.Append(d.GeneratedID);
            }
            
            
            string hash = HashEncoding.CalculateHash(sb.ToString());
            // Stores the hash as the cached ID, so calling this directly also refreshes
            // GeneratedID.
            return _generatedID = HashEncoding.ConvertHashToInt(hash);
        }

        public Recipe GetInstance()
        {
            Recipe instance = GetInstance(this);

            //Economy
            instance.IsCancelable = IsCancelable;

            // Each instance gets a new global id and neutral modifiers: every multiplier 1,
            // minimum quality 0, overtime allowed, and the standard order type.
            instance.globalId = Game.SaveLoadManager.GetGlobalId();
            //Modifiers
            instance.recipeModifiers = new RecipeModifiers(1,1,1,1,1,1,0,true, false, false, Recipes.OrderType.Standard);

            return instance;
        }
        
        public static string TimeToMinuteString(float timeRemaining)
        {
            // Formats the absolute value and adds "-" when the time is not positive. So 0 gives
            // "-0:00" and -75 gives "-1:15". Whole hours are dropped, so 3700 gives "1:40".
            TimeSpan t = TimeSpan.FromSeconds(Mathf.Abs(timeRemaining));
            return string.Format(timeRemaining > 0 ? "{0}:{1}" : "-{0}:{1}", t.Minutes, t.Seconds.ToString("D2"));
        }
        
        public bool CanAfford() {
            // The cost is scaled by the price skill multiplier and passed to Math.Round, which
            // rounds halves to even. For example, UnlockCost 5 at multiplier 0.5 needs 2 points.
            return PlayerStats.Me.cookingPoints >= Math.Round(UnlockCost * (SkillSystem.TryGetSkillStatic<BetterRecipePrices>(out BetterRecipePrices betterRecipes) ? betterRecipes.GetMultipler() : 1f));
        }

        public bool HasEnoughFame() {
            return PlayerStats.Me.fameLevel >= UnlockFame;
        }

        public bool IsKnownRecipe() {
            RecipesManager recipesManager = LanleTix.TemporalSingleton<RecipesManager>.Me;
            // A recipe counts as known when either the known list or the upgraded list holds it.
            return recipesManager.knownRecipes.Contains(this) ||
                   recipesManager.upgradedRecipes.Contains(this);
        }

        public bool IsUpgradable()
        {
            // Blocked while the menu is enabled and menu selection is unlocked. Otherwise an
            // upgrade needs an UpgradeID and a manager template for it.
            return !(Game.CurrentClassicGameService.MenuService.IsMenuEnabled && Game.CurrentClassicGameService.MenuService.IsMenuSelectionUnlocked) && UpgradeID > -1 && LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(UpgradeID) != null;
        }

        public bool CanBeUnlocked() {
            // Unlocking needs the recipe to be unknown, while upgrading needs it known. Both need
            // enough points and fame.
            return CanAfford() && HasEnoughFame() && !IsKnownRecipe();
        }

        public bool CanBeUpgraded() {
            return CanAfford() && HasEnoughFame() && IsKnownRecipe() && IsUpgradable();
        }

        [Serializable]
        public class RecipeSave : Recipes.RecipeSave
        { }

        public ISavePack SaveYourself() {
            return new Recipes.RecipeSave().Set(this);
        }

        public void BeforeSerialize()
        {
            // Fills the component ID list before hashing. The ID is then regenerated so the saved
            // ID matches the current values and component order.
            EnsureComponentsIDsAreSet();
            GenerateID();
        }

        public void AfterDeserialize()
        {
            // Rebuilds componentsData only when it is empty, resolving each stored ID through the
            // manager's FindComponent. The returned flag is not used.
            EnsureComponentsAreSet();
        }

        private bool EnsureComponentsAreSet()
        {
            if (componentsData.Count == 0 && componentsJsonData.Count > 0)
            {
                foreach (Recipes.RecipeComponentJasonData recipeComponentData in componentsJsonData)
                {
                    Recipes.RecipeComponentData data = new Recipes.RecipeComponentData();
                    data.componentQualityWeight = recipeComponentData.componentQualityWeight;
                    data.componentData =
                        LanleTix.TemporalSingleton<RecipesManager>.Me.FindComponent(recipeComponentData.componentID);
                    componentsData.Add(data);
                }
            }

            return componentsData.Count > 0;
        }

        private bool EnsureComponentsIDsAreSet()
        {
            return ComponentsIds.Count > 0;
        }

}

[Serializable]
public class RecipeModifiers {
    public float profitModifier = 1.0f;
    public float scoreModifier = 1.0f;
    public float timeModifier = 1.0f;
    public float fameModifierSuccess = 1.0f;
    public float fameModifierFail = 1.0f;
    public float tipModifier = 1.0f;
    public float minQualityModifier = 0.0f;
    public Recipes.OrderType RecipeType = Recipes.OrderType.Standard;

    public bool overtime = true;
    public bool modifyComponentsScore;
    public bool modifyComponentsQualities;

    public RecipeModifiers(float profitM = 1, float scoreM = 1, float timeM = 1, float fameMS = 1,
        float fameMF = 1, float tipM = 1, float minQM = 0, bool over = true, bool modComp = false, bool modQualities = false, Recipes.OrderType orderType = Recipes.OrderType.Standard) {
        profitModifier = profitM;
        scoreModifier = scoreM;
        timeModifier = timeM;
        fameModifierSuccess = fameMS;
        fameModifierFail = fameMF;
        tipModifier = tipM;
        minQualityModifier = minQM;
        overtime = over;
        modifyComponentsScore = modComp;
        modifyComponentsQualities = modQualities;
        RecipeType = orderType;
    }

}
