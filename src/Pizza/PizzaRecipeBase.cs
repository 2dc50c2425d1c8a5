/*
 * Recipe asset holding two weighted ingredient groups, key and secondary, and judging a mix of
 * ingredient quantities against them. Localization keys and the icon name are built from the
 * subclass prefix and the serialized id. Evaluation first sums the mix by group through
 * PizzaRecipeBaseExtensions. It then checks each ingredient's share within its group against the
 * recipe margin, and only if that passes does it check the secondary group's share of the total
 * mass against its target.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Pizza
{
	public abstract class PizzaRecipeBase : ScriptableObject, IPhonePinnable
	{
		/// <summary>
		/// Getter-only with no backing value here, so it yields the enum's default unless a
		/// subclass overrides it.
		/// </summary>
		public virtual PizzaRecipeType RecipeType { get; }

		public virtual string ClassPrefix => "basePizzaRecipe_";

		/// <summary>
		/// With prefix "basePizzaRecipe_" and id 7 this gives "basePizzaRecipe_7_desc";
		/// RecipeNameLocID gives "basePizzaRecipe_7".
		/// </summary>
		public string DescriptionLocKey => $"{ClassPrefix}{ID}_desc";

		public string RecipeName => Localization.Get(RecipeNameLocID);


		public string RecipeNameLocID => $"{ClassPrefix}{ID}";


		[SerializeField] protected int id;

		public int ID => id;


		[SerializeField] protected bool alwaysKnown;

		[SerializeField] protected List<RecipeIngredientWithError> keyIngredients = new List<RecipeIngredientWithError>();

		[SerializeField] protected List<RecipeIngredientWithError> secondaryIngredients = new List<RecipeIngredientWithError>();

		[SerializeField] protected RecipeIngredientsTargetData secondaryIngredientsTargetData;

		[SerializeField] protected float recipeMarginOfError;

		[SerializeField] protected List<string> categories;

		public List<string> Categories => categories;

		/// <summary>
		/// Loads through the asset bundle on every access; nothing is cached here.
		/// </summary>
		public Sprite RecipeIcon => Game.AssetBundles.LoadAsset<Sprite>(AssetBundleType.DISHRENDERS, ClassPrefix + ID.ToString());

		/// <summary>
		/// Requirements are shares within their own group, and here they are scaled by that group's
		/// share of total mass. With a secondary target of 0.3 the key group gets 0.7, so a key
		/// requirement of 0.5 becomes 0.35. TryAdd keeps the first entry, so an id listed twice, or
		/// in both groups, keeps its key-group value.
		/// </summary>
		public Dictionary<int, float> GetIngredients()
		{
			float secondaryIngredientsTargetMass = secondaryIngredientsTargetData.IngredientsTargetMass;

			float keyIngredientsTargetMassMass = 1 - secondaryIngredientsTargetMass;

			Dictionary<int, float> recipeDictionary = new Dictionary<int, float>();

			foreach (RecipeIngredientWithError ingredientData in keyIngredients)
			{
				recipeDictionary.TryAdd(ingredientData.IngredientKey, ingredientData.IngredientRequirement * keyIngredientsTargetMassMass);
			}

			foreach (RecipeIngredientWithError ingredientData in secondaryIngredients)
			{
				recipeDictionary.TryAdd(ingredientData.IngredientKey, ingredientData.IngredientRequirement * secondaryIngredientsTargetMass);
			}

			return recipeDictionary;
		}

		/// <summary>
		/// Same first-entry-wins rule as GetIngredients, but returns the unscaled base quantities.
		/// </summary>
		public Dictionary<int, float> GetBaseIngredientQuantities()
		{
			Dictionary<int, float> recipeDictionary = new Dictionary<int, float>();

			foreach (RecipeIngredientWithError ingredientData in keyIngredients)
			{
				recipeDictionary.TryAdd(ingredientData.IngredientKey, ingredientData.IngredientBaseQuantity);
			}


			foreach (RecipeIngredientWithError ingredientData in secondaryIngredients)
			{
				recipeDictionary.TryAdd(ingredientData.IngredientKey, ingredientData.IngredientBaseQuantity);
			}

			return recipeDictionary;
		}

		public bool AlwaysKnown
		{
			get { return alwaysKnown; }
		}

		public bool EvaluateRecipeWithIngredients(Dictionary<int, float> ingredientsCollection, out string evaluationLog)
		{
			PizzaRecipeBaseExtensions.GetIngredientsSumByGroup(this, ingredientsCollection, out float keyIngredientsQuantitySum,
				out float secondaryIngredientsQuantitySum);

			bool ingredientsPass, massPass = false;
			evaluationLog = "Key ingredients quantity sum: " + keyIngredientsQuantitySum + "\n";
			evaluationLog += "Secondary ingredients quantity sum: " + secondaryIngredientsQuantitySum + "\n";
			ingredientsPass = RecipeMarginOfErrorIsHigher(ingredientsCollection, keyIngredientsQuantitySum,
				secondaryIngredientsQuantitySum, out string innerRecipeDebug);
			evaluationLog += innerRecipeDebug;
			// The mass check runs only after the ingredient check passes; otherwise massPass stays
			// false and the log reports both as failed.
			if (ingredientsPass)
			{
				massPass = SecondaryIngredientTargetMassMarginOfErrorIsHigher(keyIngredientsQuantitySum,
					secondaryIngredientsQuantitySum, out string secondaryMassDebug);
				evaluationLog += "\n" + secondaryMassDebug;
			}

			evaluationLog += $"Ingredients check: {(ingredientsPass ? "Passed" : "Failed")}" 
				+ $" | Mass check: {(massPass ? "Passed" : "Failed")}";
			return ingredientsPass && massPass;
		}

		/// <summary>
		/// Each ingredient's share is measured against the sum of its own group, and the weighted
		/// errors of both groups are added into one total that must not exceed recipeMarginOfError.
		/// </summary>
		private bool RecipeMarginOfErrorIsHigher(Dictionary<int, float> ingredientsCollection, float keyIngredientsQuantitySum,
			float secondaryIngredientsQuantitySum, out string log)
		{
			float weightedSum = 0;
			weightedSum +=
				PizzaRecipeBaseExtensions.CalculateIngredientsGroupWeightedErrorValueSum(ingredientsCollection, keyIngredients, keyIngredientsQuantitySum,
					out log);


			weightedSum +=
			PizzaRecipeBaseExtensions.CalculateIngredientsGroupWeightedErrorValueSum(ingredientsCollection, secondaryIngredients, secondaryIngredientsQuantitySum,
					out string secondaryIngredientsGroupError);

			log += secondaryIngredientsGroupError;

			log += $"Total ingredients error: {weightedSum} | Recipe margin error: {recipeMarginOfError}\n";
			return weightedSum <= recipeMarginOfError;
		}

		private bool SecondaryIngredientTargetMassMarginOfErrorIsHigher(float keyIngredientsQuantitySum, float secondaryIngredientsQuantitySum,
			out string debugLog)
		{
			debugLog = "";
			float weightedError;
			float totalIngredientsQuantitySum = keyIngredientsQuantitySum + secondaryIngredientsQuantitySum;

			float secondaryIngredientsMassPercentage = secondaryIngredientsQuantitySum / totalIngredientsQuantitySum;

			// Only the distance beyond the target margin counts: a target of 0.3, a margin of 0.05
			// and an actual share of 0.32 give max(0.02 - 0.05, 0) = 0.
			weightedError = Mathf.Max(
				Mathf.Abs(secondaryIngredientsTargetData.IngredientsTargetMass - secondaryIngredientsMassPercentage) -
				secondaryIngredientsTargetData.IngredientsTargetMassMarginError, 0);

			debugLog += $"Secondary mass %: {secondaryIngredientsMassPercentage} | wanted %: {secondaryIngredientsTargetData.IngredientsTargetMass}\n";
			debugLog += $"Error weighted value: {weightedError} | margin: {secondaryIngredientsTargetData.IngredientsTargetMassMarginError}\n";

			// An empty mix makes both sums zero and the share 0/0 = NaN, so that case is rejected
			// explicitly.
			return !float.IsNaN(secondaryIngredientsMassPercentage) && weightedError <= secondaryIngredientsTargetData.IngredientsTargetMassMarginError;
		}

		/// <summary>
		/// Linear scan of the key list; anything not found here is counted as secondary by the
		/// group sums.
		/// </summary>
		public bool IsKeyIngredient(int ingredientKey)
		{
			return keyIngredients.Any(ingredientData => ingredientData.IngredientKey == ingredientKey);
		}
	}
}
