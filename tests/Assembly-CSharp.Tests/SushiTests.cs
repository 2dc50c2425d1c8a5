using System.Collections.Generic;
using Newtonsoft.Json;
using Sushi.DataArchive;
using Sushi.DishEvaluation;
using Xunit;

public class SushiTests
{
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
