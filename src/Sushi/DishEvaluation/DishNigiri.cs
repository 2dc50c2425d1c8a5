/*
 * Represents a nigiri dish as a base product, a list of attached products and a rice product, plus
 * flags for shaping, placement and wasabi, and serializes only its private fields to JSON. Recipe
 * matching needs a nigiri recipe, a base product with one specific id, and attached products that
 * pair one to one with the recipe's required products. That pairing expects the attached list to
 * be sorted by product id. Without a recipe, evaluation yields only a mistakes-in-art category;
 * with one, it adds a thermals category. Both record results per product id alongside dish-level
 * requirements.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sushi.DishEvaluation
{
    public class DishNigiri : DishElement
    {
        /// <summary>
        /// Public getters are excluded from JSON, so each value is written only once, through its
        /// private field.
        /// </summary>
        [JsonIgnore]
        public bool ShapedCorrectly { get { return shapedCorrectly; } }
        [JsonIgnore]
        public bool ProductPlacedCorrectly { get { return productPlacedCorrectly; } }
        [JsonIgnore]
        public bool HasWasabi { get { return hasWasabi; } }
        public override SushiRecipe.Type RecipeType => SushiRecipe.Type.Nigiri;

        [JsonProperty]
        private SushiProductData nigiriProductData;
        [JsonProperty]
        private List<SushiProductData> attachedProducts;
        [JsonProperty]
        private SushiProductData riceProductData;
        [JsonProperty]
        private bool shapedCorrectly;
        [JsonProperty]
        private bool productPlacedCorrectly;
        [JsonProperty]
        private bool hasWasabi;

        public DishNigiri(SushiProductData nigiriProductData, List<SushiProductData> attachedProducts, SushiProductData riceProductData, bool shapedCorrectly, bool productPlacedCorrectly, bool hasWasabi)
		{
            this.nigiriProductData = nigiriProductData;
            this.attachedProducts = attachedProducts;
            this.riceProductData = riceProductData;
            this.shapedCorrectly = shapedCorrectly;
            this.productPlacedCorrectly = productPlacedCorrectly;
            this.hasWasabi = hasWasabi;
        }

		/// <summary>
		/// Attached ids are deduplicated, then the rice id is added; the base nigiri product id is
		/// not included.
		/// </summary>
		public override void GetAllProductIds(List<int> result)
		{
            result.AddRange(attachedProducts.Select(x => x.ProductId).Distinct());
            result.Add(riceProductData.ProductId); 
		}

		public override float GetProductMass(int productId)
		{
			// Sums every attached product with this id, plus the rice quantity when the id is the
			// rice's; an id found nowhere gives 0.
			return attachedProducts.Where(x => x.ProductId == productId).Sum(x => x.Quantity) + (riceProductData.ProductId == productId ? riceProductData.Quantity : 0);
		}

		public override RecipeMatchResult MatchRecipe(SushiRecipe sushiRecipe)
		{
            float thermalDifference = 0;
            // thermalDifference stays 0 when the type or base-id check fails, because &&
            // short-circuits before ProductsCollectionMatch runs.
            return new RecipeMatchResult(
                sushiRecipe.RecipeType == SushiRecipe.Type.Nigiri 
                && nigiriProductData.ProductId == 6000 
                && DishEvaluationCalculations.ProductsCollectionMatch(sushiRecipe.RequiredProducts, attachedProducts, out thermalDifference)
                , thermalDifference);
        }

        public override bool ShouldRejectEvaluation()
        {
            // Rejection applies if the base product, any attached product or the rice has reached
            // the thermal threshold. The base is tested first, so the others are skipped once it
            // triggers.
            if (DishEvaluationCalculations.ReachedEvaluationRejectionThermals(nigiriProductData.ProductPartStats))
                return true;

            return attachedProducts.Any(x => DishEvaluationCalculations.ReachedEvaluationRejectionThermals(x.ProductPartStats)) ||
                DishEvaluationCalculations.ReachedEvaluationRejectionThermals(riceProductData.ProductPartStats);
        }

        protected override List<CategoryEvaluationData> GetCategoryEvaluationResults()
        {
            // No recipe means no wasabi requirement, so the wasabi check passes.
            return new List<CategoryEvaluationData>() { EvaluateMistakesInArt(null) };
        }

        protected override List<CategoryEvaluationData> GetCategoryEvaluationResults(SushiRecipe sushiRecipe)
        {
            return new List<CategoryEvaluationData>() 
            { 
                EvaluateThermals(sushiRecipe), 
                EvaluateMistakesInArt(sushiRecipe.RequiresWasabi) 
            };
        }

        private CategoryEvaluationData EvaluateThermals(SushiRecipe sushiRecipe)
        {
            float totalThermalPenalty = 0;
            Dictionary<int, RequirementsData> mistakesByProductId = new Dictionary<int, RequirementsData>();

            // Each attached product is paired with the recipe product at the same position after
            // both are sorted by product id.
            DishEvaluationCalculations.ExecuteOnEveryPair(sushiRecipe.RequiredProducts, attachedProducts, (recipeProduct, dishProduct) =>
            {
                float currentThermalPenalty = DishEvaluationCalculations.CalculateThermalPenalty(recipeProduct, dishProduct);

                // Attached products sharing an id share one entry, which receives a thermal result
                // from each of their pairs.
                if (!mistakesByProductId.TryGetValue(dishProduct.ProductId, out RequirementsData currentMistakeData))
                {
                    currentMistakeData = new RequirementsData();
                    mistakesByProductId.Add(dishProduct.ProductId, currentMistakeData);
                }

                if (currentThermalPenalty > 0)
                    currentMistakeData.SetRequirementFailed(RequirementType.CorrectThermals);
                else
                    currentMistakeData.SetRequirementPassed(RequirementType.CorrectThermals);

                totalThermalPenalty += currentThermalPenalty;
            });

            // Thermal results are never critical and carry no dish-level requirements; the penalty
            // is the sum over all pairs.
            return new CategoryEvaluationData(EvaluationCategoryType.Thermals, totalThermalPenalty, false, new RequirementsData(), mistakesByProductId);
        }

        private CategoryEvaluationData EvaluateMistakesInArt(bool? isWasabiRequired)
        {
            Dictionary<int, RequirementsData> mistakesByProductId = new Dictionary<int, RequirementsData>();

            // Attached products are grouped by id, so each id gets one entry whose failures are
            // the union of its members'.
            foreach (List<SushiProductData> attachedProductsGroup in attachedProducts.GroupBy(x => x.ProductId).Select(x => x.ToList()))
            {
                DishEvaluationCalculations.CheckRequirements(attachedProductsGroup, out RequirementType attachedProductRequirementsChecked, out RequirementType attachedProductRequirementsFailed);
                mistakesByProductId.Add(attachedProductsGroup.First().ProductId, new RequirementsData(attachedProductRequirementsChecked, attachedProductRequirementsFailed));
            }

            DishEvaluationCalculations.CheckRiceRequirements(riceProductData.ProductId, out RequirementType riceRequirementsChecked, out RequirementType riceRequirementsFailed);
            // Dictionary.Add throws if the rice id is already a key, so the rice product must not
            // share an id with an attached product.
            mistakesByProductId.Add(riceProductData.ProductId, new RequirementsData(riceRequirementsChecked, riceRequirementsFailed));

             
            DishEvaluationCalculations.CheckRequirements(nigiriProductData, out RequirementType nigiriProductDataRequirementsChecked, out RequirementType nigiriProductDataRequirementsFailed);
            RequirementsData nigiriRequirements = new RequirementsData();
            // The base product's own requirements are kept at dish level, next to the shape,
            // placement and wasabi checks, rather than in the per-product map.
            nigiriRequirements.SetRequirementsFailed(nigiriProductDataRequirementsChecked, nigiriProductDataRequirementsFailed);
            nigiriRequirements.SetRequirement(RequirementType.NigiriRiceCorrectShape, shapedCorrectly);
            nigiriRequirements.SetRequirement(RequirementType.NigiriProductPlacedCorrectly, ProductPlacedCorrectly);
            nigiriRequirements.SetRequirement(RequirementType.NigiriWasabiOn, CheckWasabi(isWasabiRequired));

            // Every failed requirement counts as one mistake, whether per product or at dish
            // level. A failure shared by several products with the same id counts once.
            float mistakesInArtPenalty = DishEvaluationCalculations.CalculateMistakesInArtPenalty(
                mistakesByProductId.Values.Sum(pair => pair.FailedRequirementCount) + nigiriRequirements.FailedRequirementCount, 
                out bool isCriticalError);

            return new CategoryEvaluationData(EvaluationCategoryType.MistakesInArt, mistakesInArtPenalty, isCriticalError, nigiriRequirements, mistakesByProductId);
        }

        private bool CheckWasabi(bool? wasabiRequirement)
        {
            // Null means wasabi is not judged. Otherwise the dish passes only when its wasabi
            // matches the requirement exactly, so extra wasabi fails a recipe that sets false.
            return !wasabiRequirement.HasValue || wasabiRequirement.Value == hasWasabi;
        }
    }
}
