/*
 * Represents a maki roll on a dish: the maki base product, the products attached to it, the rice
 * products and the rice spread ratio. MatchRecipe needs a maki recipe whose base pairs with the
 * maki base and whose required products are found among the attached ones. Scoring without a
 * recipe uses the Mass and MistakesInArt categories, and scoring with one adds Thermals in front.
 * Any product past the rejection thermals rejects the whole evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LanleTix;

namespace Sushi.DishEvaluation
{
	public class DishMaki : DishElement
	{
		[JsonProperty]
		private SushiProductData makiProductData;
		[JsonProperty]
		private List<SushiProductData> attachedProducts;
		[JsonProperty]
		private List<SushiProductData> riceProducts;
		/// <summary>
		/// Compared with the configured MakiRiceSpreadRatioThreshold; a value at or above it passes
		/// MakiRiceSpreadEnough.
		/// </summary>
		[JsonProperty]
		private float riceSpreadRatio;

		public override SushiRecipe.Type RecipeType => SushiRecipe.Type.Maki;
		[JsonIgnore]
		public int MakiProductId => makiProductData.ProductId;
		[JsonIgnore]
		public IReadOnlyList<SushiProductData> AttachedProducts => attachedProducts;

		public DishMaki(SushiProductData makiProductData, List<SushiProductData> attachedProducts, List<SushiProductData> riceProducts, float riceSpreadRatio)
		{
			this.makiProductData = makiProductData;
			this.attachedProducts = attachedProducts;
			this.riceProducts = riceProducts;
			this.riceSpreadRatio = riceSpreadRatio;
		}

		public override RecipeMatchResult MatchRecipe(SushiRecipe sushiRecipe)
		{
			if (sushiRecipe.RecipeType != SushiRecipe.Type.Maki)
			{
				//Attempted to match a wrong type of recipe
				return RecipeMatchResult.Mismatched;
			}

			// A mismatched base ends the check before the required products are examined.
			PairMatchResult basePairMatchResult = DishEvaluationMethods.MatchPair(sushiRecipe.BaseProductData, makiProductData);

			if (!basePairMatchResult.elementsMatched)
			{
				return RecipeMatchResult.Mismatched;
			}

			bool requiredProductsInAttached = DishEvaluationCalculations.ProductsCollectionMatch(sushiRecipe.RequiredProducts, attachedProducts, out float differenceValueProducts);
			// Whether the recipe matches depends only on the required products; the base pair's
			// thermal difference just adds to the difference value.
			RecipeMatchResult result = new RecipeMatchResult(requiredProductsInAttached, differenceValueProducts + basePairMatchResult.thermalsDifference);
			return result;
		}

		public override void GetAllProductIds(List<int> result)
		{
			// Duplicates are removed within each list but not across them, so an id found in both
			// attached and rice products is added twice; the maki base id is not added.
			result.AddRange(attachedProducts.Select(x => x.ProductId).Distinct());
			result.AddRange(riceProducts.Select(x => x.ProductId).Distinct());
		}

		public override float GetProductMass(int productId)
		{
			// Sums the Quantity of every attached and rice entry with this id, giving 0 for an id
			// on neither list; the maki base is not counted.
			return attachedProducts.Where(x => x.ProductId == productId).Sum(x => x.Quantity) + riceProducts.Where(x => x.ProductId == productId).Sum(x => x.Quantity);
		}

		public override bool ShouldRejectEvaluation()
		{
			// Checks the base, then the attached products, then the rice; the first product past
			// the rejection thermals returns true.
			if (DishEvaluationCalculations.ReachedEvaluationRejectionThermals(makiProductData.ProductPartStats))
			{
				return true;
			}

			if (attachedProducts.Exists(x => DishEvaluationCalculations.ReachedEvaluationRejectionThermals(x.ProductPartStats)))
			{
				return true;
			}

			return riceProducts.Exists(x => DishEvaluationCalculations.ReachedEvaluationRejectionThermals(x.ProductPartStats));
		}

		protected override List<CategoryEvaluationData> GetCategoryEvaluationResults()
		{
			List<CategoryEvaluationData> categoryEvaluationResults = new List<CategoryEvaluationData>
			{
				EvaluateMass(),
				EvaluateMistakesInArt(),
			};
			return categoryEvaluationResults;
		}

		protected override List<CategoryEvaluationData> GetCategoryEvaluationResults(SushiRecipe sushiRecipe)
		{
			List<CategoryEvaluationData> categoryEvaluationResults = new List<CategoryEvaluationData>
			{
				EvaluateThermals(sushiRecipe),
				EvaluateMass(),
				EvaluateMistakesInArt(),
			};
			return categoryEvaluationResults;
		}

		private CategoryEvaluationData EvaluateThermals(SushiRecipe sushiRecipe)
		{
			float totalThermalPenalty = 0f;
			Dictionary<int, RequirementsData> mistakesByProductId = new Dictionary<int, RequirementsData>();

			// Runs for each recipe and dish product pair that ExecuteOnEveryPair hands over. A
			// dish product passes CorrectThermals only when its penalty is exactly zero, and
			// because flags are OR-merged, one failing pair keeps that product failed.
			DishEvaluationCalculations.ExecuteOnEveryPair(sushiRecipe.RequiredProducts, attachedProducts, (recipeProductData, dishProductData) =>
			{
				float thermalPenalty = DishEvaluationCalculations.CalculateThermalPenalty(recipeProductData, dishProductData);

				if (!mistakesByProductId.ContainsKey(dishProductData.ProductId))
				{
					mistakesByProductId.Add(dishProductData.ProductId, new RequirementsData());
				}

				mistakesByProductId[dishProductData.ProductId].SetRequirement(RequirementType.CorrectThermals, thermalPenalty == 0.0f);

				totalThermalPenalty += thermalPenalty;
			});
			// Thermals never raise a critical error and add no element-level flags; all of their
			// results are per product.
			return new CategoryEvaluationData(EvaluationCategoryType.Thermals, totalThermalPenalty, false, RequirementsData.None, mistakesByProductId);
		}

		private CategoryEvaluationData EvaluateMass()
		{
			RequirementsData categoryRequirementsData = new RequirementsData();
			float massPenalty = CalculateMassPenalty(out bool isCriticalMassError);
			// CorrectMass passes only when the mass penalty is exactly 0.
			categoryRequirementsData.SetRequirement(RequirementType.CorrectMass, massPenalty == 0.0f);
			return new CategoryEvaluationData(EvaluationCategoryType.Mass, massPenalty, isCriticalMassError, categoryRequirementsData, new Dictionary<int, RequirementsData>());
		}

		private CategoryEvaluationData EvaluateMistakesInArt()
		{
			Dictionary<int, RequirementsData> productsData = GetProductsMistakesInArt();
			RequirementsData makiRequirementsData = GetMakiMistakesInArt();
			// The penalty comes from the total count of failed flags across all product groups
			// plus the maki itself. Example: two products with one failure each, plus a maki with
			// two failures, give a count of 4.
			float mistakesPenalty = DishEvaluationCalculations.CalculateMistakesInArtPenalty(productsData.Values.Sum(pair => pair.FailedRequirementCount) + makiRequirementsData.FailedRequirementCount, out bool isCriticalMistakesError);
			return new CategoryEvaluationData(EvaluationCategoryType.MistakesInArt, mistakesPenalty, isCriticalMistakesError, makiRequirementsData, productsData);
		}

		private Dictionary<int, RequirementsData> GetProductsMistakesInArt()
		{
			Dictionary<int, RequirementsData> productIdRequirementsPair = new Dictionary<int, RequirementsData>();
			List<SushiProductData> productData = new List<SushiProductData>();
			productData.AddRange(attachedProducts);
			productData.AddRange(riceProducts);
			// Attached and rice entries with the same id are checked together as one group and
			// keyed by the first entry's id; GroupBy yields no empty groups, so index 0 always
			// exists.
			List<List<SushiProductData>> productDataGruped = productData.GroupBy(x => x.ProductId).Select(x => x.ToList()).ToList();
			foreach (List<SushiProductData> sushiProductData in productDataGruped)
			{
				DishEvaluationCalculations.CheckRequirements(sushiProductData, out RequirementType checkedRequirements, out RequirementType failedRequirements);
				productIdRequirementsPair.Add(sushiProductData[0].ProductId, new RequirementsData(checkedRequirements, failedRequirements));
			}
			return productIdRequirementsPair;
		}

		private RequirementsData GetMakiMistakesInArt()
		{
			float minimumRiceSpreadRatio = Game.Configurations.Sushi.DishEvaluation.ConfigData.ScoreTolerances.MakiRiceSpreadRatioThreshold;

			DishEvaluationCalculations.CheckRequirements(makiProductData, out RequirementType checkedRequirements, out RequirementType failedRequirements);
			RequirementsData makiRequirementsData = new RequirementsData();
			makiRequirementsData.SetRequirementsFailed(checkedRequirements, failedRequirements);
			// Added on top of the base product's own flags, so MakiRiceSpreadEnough is always
			// among the maki's checked requirements.
			makiRequirementsData.SetRequirement(RequirementType.MakiRiceSpreadEnough, riceSpreadRatio >= minimumRiceSpreadRatio);
			return makiRequirementsData;
		}

		private float CalculateMassPenalty(out bool isCriticalError)
		{
			// Only attached products count toward the mass; rice quantity is left out, and the
			// preferred mass depends on the maki product and on what is attached.
			float attachedProductsMass = attachedProducts.Sum(x => x.Quantity);
			float idealAttachedProductsMass = DishEvaluationCalculations.CalculateMakiPortionPreferredMass(makiProductData.ProductId, attachedProducts);
			return DishEvaluationCalculations.CalculateMassPenalty(attachedProductsMass, idealAttachedProductsMass, out isCriticalError);
		}
	}
}
