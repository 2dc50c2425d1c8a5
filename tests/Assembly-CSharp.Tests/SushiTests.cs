using System.Collections.Generic;
using Newtonsoft.Json;
using Sushi;
using Sushi.DataArchive;
using Sushi.DishEvaluation;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SushiTests
{
	private static IngredientCompositionDefinition Mix(int id, string keyAlternatives, float secondaryShare)
	{
		var definition = ScriptableObject.CreateInstance<IngredientCompositionDefinition>();
		JsonUtility.FromJsonOverwrite(
			"{\"id\":" + id + ",\"marginOfError\":0.1," +
			"\"keyIngredients\":[{\"ingredientId\":10,\"alternativeIngredientIds\":[" + keyAlternatives + "],\"ingredientRequirement\":1,\"ingredientErrorValue\":0.1,\"ingriedientErrorWeight\":1}]," +
			"\"secondaryIngredients\":[{\"ingredientId\":20,\"alternativeIngredientIds\":[],\"ingredientRequirement\":1,\"ingredientErrorValue\":0.1,\"ingriedientErrorWeight\":1}]," +
			"\"secondaryIngredientsTargetData\":{\"ingredientsTargetMass\":" + secondaryShare.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\"ingredientsTargetMassMarginError\":0.05}}", definition);
		return definition;
	}

	[Fact]
	public void AMixIsIdentifiedAsTheFirstCompositionWhoseSharesAndMassFit()
	{
		EngineLoop.Reset();
		IngredientCompositionDefinition seasonedRice = Mix(1, "11", 0.2f);
		IngredientCompositionDefinition halfAndHalf = Mix(2, "", 0.5f);
		var definitions = new[] { seasonedRice, halfAndHalf };

		Assert.Same(seasonedRice, IngredientCompositionHelpers.IdentifyComposition(definitions, new Dictionary<int, float> { { 11, 80f }, { 20, 20f } }));
		Assert.Same(halfAndHalf, IngredientCompositionHelpers.IdentifyComposition(definitions, new Dictionary<int, float> { { 10, 50f }, { 20, 50f } }));
		Assert.Null(IngredientCompositionHelpers.IdentifyComposition(definitions, new Dictionary<int, float> { { 10, 50f }, { 20, 25f }, { 99, 25f } }));
		Assert.Equal(0.8f, seasonedRice.GetIngredients()[10], 4);
	}

	[Fact]
	public void AFailedRequirementStaysFailedAndEveryCheckIsCounted()
	{
		var requirements = RequirementsData.None;

		requirements.SetRequirement(RequirementType.RiceRinsed, false);
		requirements.SetRequirement(RequirementType.RiceRinsed, true);
		requirements.SetRequirementPassed(RequirementType.ProperCut);
		requirements.SetRequirementsFailed(RequirementType.CorrectMass | RequirementType.CorrectThermals, RequirementType.CorrectMass);

		Assert.True(requirements.RequirementCheckFailed(RequirementType.RiceRinsed));
		Assert.False(requirements.RequirementCheckFailed(RequirementType.ProperCut));
		Assert.True(requirements.RequirementWasChecked(RequirementType.CorrectThermals));
		Assert.Equal(4, requirements.CheckedRequirementCount);
		Assert.Equal(2, requirements.FailedRequirementCount);
		Assert.Equal(0, RequirementsData.None.CheckedRequirementCount);
	}

	[Fact]
	public void ADayOfTheArchiveSurvivesASaveAndLoad()
	{
		var orders = new List<int> { 4, 8 };
		var day = new DayData(3, new DayMoneyData(250f, 120f, 30f), new DayExpData(900, 75), new DayDishesData(orders, new List<int> { 15 }));
		orders.Clear();

		DayData loaded = JsonConvert.DeserializeObject<DayData>(JsonConvert.SerializeObject(day));

		Assert.Equal(3, loaded.Day);
		Assert.Equal(120f, loaded.Money.Income);
		Assert.Equal(75, loaded.Exp.ExpGained);
		Assert.Equal(new[] { 4, 8 }, loaded.Dishes.OrderIds);
		Assert.Equal(new[] { 15 }, loaded.Dishes.RegularDishIds);
	}
}
