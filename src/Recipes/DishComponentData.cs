/*
 * Defines a dish component asset that Unity and JSON both serialize. CalculateResults runs the
 * last action that is neither serve nor reserve, turns its result products into per-product
 * quality requirements through CreateQualityRequirements, and adds the workload of every action
 * into complexity. CalculateTimes separately derives fastestTime and freeTime from the same
 * actions. The numeric fields and requirements feed GenerateID, whose hash is cached in _id and
 * used as the JSON ID. BeforeSerialize stamps the current platform user as creator before JSON
 * output.
 */
using BC.GamingPlatforms;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using LanleTix;
using System;

namespace Recipes
{
    [Serializable]
    public class DishComponentData : ScriptableObject, JsonSerializable
    {
        /// <summary>
        /// -1 marks an ID that has not been generated yet, and GeneratedID replaces it on first
        /// read. Unity and JSON both serialize the field, so a stored ID survives reloads and
        /// copies instead of being recomputed.
        /// </summary>
        [JsonProperty, SerializeField]
        private int _id = -1;
        [JsonProperty, SerializeField]
        private string _componentCreator;
        /// <summary>
        /// When non-empty, this overrides the localized name that ComponentName returns.
        /// </summary>
        [JsonProperty, SerializeField]
        private string _workShopName;

        [JsonIgnore]
        public string ComponentName 
        {
            get
            {
                // Falls back to a localization lookup keyed on this asset whenever the workshop
                // name is null or empty.
                if(string.IsNullOrEmpty(_workShopName))
                return Localization.Get(this);
                return _workShopName;
            }
        }
        [JsonIgnore]
        public string ComponentCreator
        {
            get
            {
                // Official components report a fixed creator name whatever the stored
                // _componentCreator holds; BeforeSerialize may overwrite the stored name.
                return _isOfficialComponent ? "FenraLix" : _componentCreator;
            }
        }

        [JsonProperty]
        public float servings = 1;

        /// <summary>
        /// CalculateTimes writes fastestTime and freeTime, and CalculateResults writes complexity;
        /// all three also feed GenerateID.
        /// </summary>
        [JsonProperty]
        public float fastestTime;
        [JsonProperty]
        public float freeTime;
        [JsonProperty]
        public float complexity;

        /// <summary>
        /// The four score weights start at 1. SetWeights assigns all of them, and their values are
        /// part of the hashed ID.
        /// </summary>
        [JsonProperty]
        public float thermalScoreWeight = 1;
        [JsonProperty]
        public float tasteScoreWeight = 1;
        [JsonProperty]
        public float technicalScoreWeight = 1;
        [JsonProperty]
        public float temperatureScoreWeight = 1;

        [JsonProperty, SerializeField]
        public RecipesComponentData.ComponentData data;
        [JsonProperty]
        public List<DishComponentQualityRequirements> qualityRequirements = new List<DishComponentQualityRequirements>();
        /// <summary>
        /// Recomputed on every read as the sum of each requirement's product cost, so an empty list
        /// gives 0.
        /// </summary>
        [JsonIgnore]
        public float FoodCost => qualityRequirements.Sum(d => d.ProductsCost);

        [ContextMenu("Print component Cost")]
        public void PrintCost()
        {
            Debug.Log(FoodCost);
        }

        [JsonIgnore]
        public int GeneratedID
        {
            get
            {
                // On first read the hash is computed and cached. Later changes to weights, times
                // or requirements leave the cached ID unchanged. If GenerateID returns -1, nothing
                // is cached and the next read tries again.
                if (_id == -1)
                {
                    _id = GenerateID();
                }
                return _id;
            }
            private set
            {
                _id = value;
            }
        }

        [JsonIgnore]
        public int JsonID => GeneratedID;

        [JsonIgnore]
        public string JsonPrefix => "c";

        /// <summary>
        /// Excluded from JSON but kept by Unity serialization, so only the asset itself sets
        /// whether ComponentCreator shows the fixed name.
        /// </summary>
        [JsonIgnore, SerializeField]
        private bool _isOfficialComponent;


        /// <summary>
        /// Walks the actions in order and treats idle time left by earlier actions as a pool that
        /// later work can overlap. fastestTime adds only the work that does not fit into the pool,
        /// and freeTime ends as the idle time still unused after the last action. Both are reset
        /// first, so repeated calls on the same actions give the same result.
        /// </summary>
        public void CalculateTimes()
        {

            fastestTime = 0;
            freeTime = 0;
            foreach (var action in data.actions)
            {
                float idle;
                var workTime = action.GetWorkTime(out idle);
                // Example: actions (work 3, idle 5), (work 2, idle 0) and (work 4, idle 0). The
                // first adds 3 and leaves 5 free; the second fits and leaves 3 free; the third
                // overruns by 1, so fastestTime ends at 4 and freeTime at 0.
                if (freeTime > 0)
                {
                    freeTime -= workTime;

                    if (freeTime < 0)
                    {
                        // Only the overrun beyond the pool counts as extra time, and the pool is
                        // emptied.
                        workTime = Mathf.Abs(freeTime);
                        freeTime = 0;
                    }
                    else
                    {
                        workTime = 0;
                    }

                    fastestTime += workTime;
                }
                else
                {
                    fastestTime += workTime;
                }

                // Idle time is added after the work is handled, so an action never overlaps its
                // own idle period.
                freeTime += idle;
            }
        }
        /// <summary>
        /// Builds one requirement per distinct product ID in inputProducts, in order of first
        /// appearance. Target quantity sums every entry with that ID, while cut quantity, thermal
        /// goodness, flavours, type and temperature come from the first entry only. dcql carries
        /// earlier quality limits, matched by product ID; alternativeIDs supplies substitute
        /// products for the requirement and its taste entries. Either optional list may be null.
        /// </summary>
        public static List<DishComponentQualityRequirements> CreateQualityRequirements(List<ProductPartStats> inputProducts, List<DishComponentQualitySettings> dcql = null,
            List<RecipesComponentData.ComponentData.IngredientsAlternative> alternativeIDs = null)
        {
            var qualityRequirements = new List<DishComponentQualityRequirements>();

            foreach (var productID in inputProducts.Select(d => d.productID).Distinct().ToList())
            {
                ProductPartStats productPartStats = inputProducts.FirstOrDefault(d => d.productID == productID);

                if (productPartStats != null)
                {
                    float productQuantity = inputProducts.FindAll(d => d.productID == productID).Sum(p => p.quantity);

                    DishComponentQualityRequirements newReq = new DishComponentQualityRequirements();

                    if (dcql != null)
                    {
                        var qualitySettings = dcql.FirstOrDefault(d => d.productID == productID);

                        if (qualitySettings != null)
                        {
                            newReq.SetQualityLimits(qualitySettings);
                        }
                    }
                    newReq.productID = productPartStats.productID;

                    if (alternativeIDs != null)
                    {
                        var alternative = alternativeIDs.Find(x => x.baseID == newReq.productID);

                        if (alternative != null)
                        {
                            newReq.alternativeProductsID = alternative.alternatives;
                        }
                    }

                    // Example: entries of 100 g and 50 g of the same product give targetQuantity
                    // 150 and a cut quantity of 100.
                    newReq.targetQuantity = productQuantity;
                    newReq.SetCutQuantity(productPartStats.quantity);

                    bool isProductCooking = false;

                    newReq.cookingType = new List<GoodnessTypeValue>();

                    // Each goodness type with a positive average becomes a cooking target rounded
                    // to two decimals, so 0.456 becomes 0.46. A product with no such type gets
                    // thermal weight 0.
                    foreach (GoodnesType goodnesType in GoodnessTypes.Array)
                    {
                        float value = productPartStats.thermalGoodness.GetAverageValue(goodnesType);
                        if (value > 0)
                        {
                            isProductCooking = true;
                            float decimalPlaces = 2;
                            float multiplier = Mathf.Pow(10, decimalPlaces);
                            float valueRounded = Mathf.Round(value * multiplier) / multiplier;

                            newReq.cookingType.Add(new GoodnessTypeValue()
                            {
                                goodnesType = goodnesType,
                                reqValue = valueRounded
                            });
                        }
                    }

                    if (!isProductCooking)
                    {
                        newReq.thermalWeight = 0;
                    }

                    // A product with no flavours gets taste weight 0. Otherwise the weight keeps
                    // the value the requirement was created with.
                    if (productPartStats.takenFlavours.Count == 0)
                    {
                        newReq.tasteWeight = 0;
                    }

                    foreach (var flavour in productPartStats.takenFlavours)
                    {
                        DishComponentTasteDescription taste = new DishComponentTasteDescription();
                        taste.productID = flavour.Key;

                        if (alternativeIDs != null)
                        {
                            // The lookup uses the requirement's product ID, not the flavour's, so
                            // every taste entry of one product shares the same alternatives.
                            var alternative = alternativeIDs.Find(x => x.baseID == newReq.productID);

                            if (alternative != null && taste != null)
                            {
                                taste.alternativesProductIDs = alternative.alternatives;
                            }
                        }

                        // Flavours whose product ID is 1 are recorded only as possible wanted
                        // tastes. All other flavours become per-gram targets.
                        if (taste.productID != 1)
                        {
                            float decimalPlaces = 2;
                            float multiplier = Mathf.Pow(10, decimalPlaces);
                            // Divides by the first entry's quantity, so a flavour of 30 over 200 g
                            // gives 0.15.
                            float valueRounded = Mathf.Round((flavour.Value / productPartStats.quantity) * multiplier) / multiplier;
                            taste.targetTasteValuePerGram = valueRounded;
                            newReq.AddNewTasteRequirement(taste);
                        }
                        else
                        {
                            newReq.possibleWantedTastes.Add(taste.productID);
                        }
                    }

                    // Liquids are weighted for temperature only above 20. Other products are
                    // weighted only when they have a cooking target, but their temperature is
                    // stored either way.
                    if (productPartStats.type.Is(ProductType.Liquid))
                    {
                        if (productPartStats.temperature > 20)
                        {
                            newReq.temperatureWeight = 1;
                            newReq.SetTemperature(productPartStats.temperature);
                        }
                        else
                        {
                            newReq.temperatureWeight = 0;
                        }
                    }
                    else
                    {
                        newReq.temperatureWeight = isProductCooking ? 1 : 0;
                        newReq.SetTemperature(productPartStats.temperature);
                    }

                    qualityRequirements.Add(newReq);
                }
            }

            return qualityRequirements;
        } 

        public void CalculateResults(bool shouldOverride = false)
        {
            // Serve and reserve actions are skipped; if no other action exists, nothing is
            // calculated.
            var lastActionStats = data.actions.LastOrDefault(x => !(x is RecipesComponentData.ServeAction) && !(x is RecipesComponentData.ReserveAction));
            if (lastActionStats != null)
            {
                // CountResult must run first so that ResultProducts reflects the current actions.
                lastActionStats.CountResult();
                // Passes copies of the existing quality settings so that user-set limits survive
                // the rebuild. With shouldOverride set, or with no requirements yet, null is
                // passed and the requirements take their defaults.
                qualityRequirements = CreateQualityRequirements(lastActionStats.ResultProducts, 
                    qualityRequirements.Count > 0 && !shouldOverride ? qualityRequirements.Select(d => d.GetQualitySettingsCopy()).ToList() : null, data.AlleIngredientsAlternatives);
                // Complexity sums the workload of every action, serve and reserve actions
                // included.
                complexity = data.actions.Sum(d => d.GetWorkLoad());
            }
        }
        private void RefreshData()
        {
            if (thermalScoreWeight == 1 || thermalScoreWeight == 0)
            {
                thermalScoreWeight = qualityRequirements.Any(p => p.thermalWeight > 0) ? 1 : 0;
            }

            if (temperatureScoreWeight == 1 || temperatureScoreWeight == 0)
            {
                temperatureScoreWeight = qualityRequirements.Any(p => p.temperatureWeight > 0) ? 1 : 0;
            }

            if (tasteScoreWeight == 1 || tasteScoreWeight == 0)
            {
        
                    tasteScoreWeight = qualityRequirements.Any(p => p.tasteWeight > 0) ? 1 : 0;
            }
  
        }


        /// <summary>
        /// Instantiate clones the serialized state, including _id, so the copy keeps the original's
        /// ID once one has been generated. The result of the asset step is ignored.
        /// </summary>
        public DishComponentData Copy(bool createAsset = false)
        {
            var newInstance = Instantiate(this);
            
            if (createAsset)
            {
                TryCreateAsset(newInstance);
            }

            return newInstance;
        }

        // return success
        public static bool TryCreateAsset(DishComponentData dcd, int wantedID = -1)
        {
            return true;
        }

        /// <summary>
        /// Writes the eight numeric fields back to back, formatted with the current culture, then
        /// appends each requirement's own unique ID and hashes the whole string to an int. Returns
        /// -1 when hashing yields null.
        /// </summary>
        public int GenerateID()
        {
            StringBuilder idBasedString = new StringBuilder();

            idBasedString.AppendFormat("{0}{1}{2}{3}{4}{5}{6}{7}",
            complexity, 
            thermalScoreWeight, 
            tasteScoreWeight, 
            technicalScoreWeight, 
            temperatureScoreWeight, 
            fastestTime,
            freeTime, 
            servings);

            foreach (var req in qualityRequirements)
            {
                idBasedString.Append(req.GenerateUniqueID());
            }
            string hash = HashEncoding.CalculateHash(idBasedString.ToString());
            if (hash != null)
            {
                return HashEncoding.ConvertHashToInt(hash);
            }
            return -1;
        }

        /// <summary>
        /// Parameters go in the order thermal, taste, technical, temperature; any argument left out
        /// resets its weight to 1.
        /// </summary>
        public void SetWeights(float v1 = 1, float v2 = 1, float v3 = 1, float v4 = 1)
        {
            thermalScoreWeight = v1;
            tasteScoreWeight = v2;
            technicalScoreWeight = v3;
            temperatureScoreWeight = v4;
        }

        /// <summary>
        /// Collects each requirement's product and its taste products, skipping any whose product
        /// group type is in excludedProductTypes. Possible wanted tastes are added without that
        /// filter when includePossible is set. The list can hold duplicates, and an empty exclusion
        /// list keeps every product.
        /// </summary>
        public List<int> GetReferedProducts(bool includePossible = true, params ProductType[] excludedProductTypes)
        {
            var productIDs = new List<int>();
            foreach (var item in qualityRequirements)
            {
                if (!excludedProductTypes.Contains(ProductsManager.Me.GetProductGroup(item.productID).type))
                {
                    productIDs.Add(item.productID);
                }

                productIDs.AddRange(item.tasteRequirements.Where(p => !excludedProductTypes.Contains(ProductsManager.Me.GetProductGroup(p.productID).type)).Select(p => p.productID).ToList());
                if (includePossible)
                {
                    productIDs.AddRange(item.possibleWantedTastes);
                }
            }
            return productIDs;
        }

        /// <summary>
        /// Stamps the platform user's name as creator on each serialization. If the platform is not
        /// initialized, the previous creator stays.
        /// </summary>
        public void BeforeSerialize()
        {
            if (GamingPlatformManager.IsInitialized)
            {
                _componentCreator = GamingPlatformManager.UserInformation.GetUserName();
            }
        }

        public void AfterDeserialize()
        {
        }

        [ContextMenu("SerializeToJson")]
        public void Serialize()
        {
            JsonSerialization.SerializeAndSaveObject(this);
        }
    }
}
