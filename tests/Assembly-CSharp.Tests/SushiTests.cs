/*
 * Engine-backed tests of the sushi rules: how rice mixes are matched to compositions, how
 * requirement checks accumulate, that an archived day round-trips through JSON, and that the
 * customer hints reach the hint panel localized. xUnit builds a fresh instance for each test and
 * disposes it afterwards, so the gaming platform manager is reset after every test.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Sushi;
using Sushi.DataArchive;
using Sushi.DishEvaluation;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit never runs tests in the same collection in parallel, so the shared engine statics used
/// here are not touched concurrently.
/// </summary>
[Collection("Engine")]
public class SushiTests : System.IDisposable
{
	public void Dispose()
	{
		BC.GamingPlatforms.GamingPlatformManager.Reset();
	}

	[Fact]
	public void AMixIsIdentifiedAsTheFirstShippedCompositionWhoseSharesAndMassFit()
	{
		// Gathers the errors logged during the test; the last assert requires that there were
		// none.
		using var errors = new LoggedErrors();
		SushiKitchen.StartGame();
		SushiRiceConfiguration rice = Game.Configurations.Sushi.Rice;
		List<IngredientCompositionDefinition> cooking = rice.RiceCookingCompositions;

		// Rice and water half and half cook into cooked rice; rinsed rice into cooked rinsed rice.
		Assert.Equal(rice.CookedRiceId, IngredientCompositionHelpers.IdentifyComposition(cooking, new Dictionary<int, float> { { 3000, 500f }, { 3007, 500f } }).ID);
		// A 480 to 520 split still matches, so the shares only need to fall near the
		// composition's.
		Assert.Equal(rice.CookedRinsedRiceId, IngredientCompositionHelpers.IdentifyComposition(cooking, new Dictionary<int, float> { { 3001, 480f }, { 3007, 520f } }).ID);
		Assert.Null(IngredientCompositionHelpers.IdentifyComposition(cooking, new Dictionary<int, float> { { 3000, 500f }, { 3007, 250f }, { 3008, 250f } }));
		Assert.Null(IngredientCompositionHelpers.IdentifyComposition(cooking, new Dictionary<int, float> { { 3000, 900f }, { 3007, 100f } }));
		// A tenth of vinegar seasons cooked rinsed rice.
		Assert.Equal(rice.SeasonedCookedRinsedRiceId, IngredientCompositionHelpers.IdentifyComposition(rice.RiceMixingCompositions, new Dictionary<int, float> { { 3003, 450f }, { 3008, 50f } }).ID);
		// Shares are fractions of the whole, so half is 0.5, compared to four decimals.
		Assert.Equal(0.5f, cooking[0].GetIngredients()[3000], 4);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AFailedRequirementStaysFailedAndEveryCheckIsCounted()
	{
		var requirements = RequirementsData.None;

		requirements.SetRequirement(RequirementType.RiceRinsed, false);
		// Passing after a failure does not clear it, so RiceRinsed stays failed.
		requirements.SetRequirement(RequirementType.RiceRinsed, true);
		requirements.SetRequirementPassed(RequirementType.ProperCut);
		// The first mask marks CorrectMass and CorrectThermals as checked, and the second fails
		// only CorrectMass. That gives four checked (RiceRinsed, ProperCut, CorrectMass,
		// CorrectThermals) and two failed (RiceRinsed, CorrectMass).
		requirements.SetRequirementsFailed(RequirementType.CorrectMass | RequirementType.CorrectThermals, RequirementType.CorrectMass);

		Assert.True(requirements.RequirementCheckFailed(RequirementType.RiceRinsed));
		Assert.False(requirements.RequirementCheckFailed(RequirementType.ProperCut));
		Assert.True(requirements.RequirementWasChecked(RequirementType.CorrectThermals));
		Assert.Equal(4, requirements.CheckedRequirementCount);
		Assert.Equal(2, requirements.FailedRequirementCount);
		// Changes made through the local variable leave None itself with nothing checked.
		Assert.Equal(0, RequirementsData.None.CheckedRequirementCount);
	}

	[Fact]
	public void ADayOfTheArchiveSurvivesASaveAndLoad()
	{
		var orders = new List<int> { 4, 8 };
		var day = new DayData(3, new DayMoneyData(250f, 120f, 30f), new DayExpData(900, 75), new DayDishesData(orders, new List<int> { 15 }));
		// The asserts still expect 4 and 8 back, so clearing the caller's list afterwards must not
		// empty the day's order ids.
		orders.Clear();

		DayData loaded = JsonConvert.DeserializeObject<DayData>(JsonConvert.SerializeObject(day));

		Assert.Equal(3, loaded.Day);
		Assert.Equal(120f, loaded.Money.Income);
		Assert.Equal(75, loaded.Exp.ExpGained);
		Assert.Equal(new[] { 4, 8 }, loaded.Dishes.OrderIds);
		Assert.Equal(new[] { 15 }, loaded.Dishes.RegularDishIds);
	}

	[Fact]
	public void TheSpecialCustomersAcceptAndDeclineHintsShowTheirTextsOnTheHintPanelInEnglishAndPolish()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		// The kitchen GUI's panel of control hints.
		CS.GUI.GUIKitchen.Me.photoMode = (CS.GUI.GUIPhotoModeBase)CareerScene.Widget(typeof(CS.GUI.GUIPhotoModeBase), "PhotoMode", CS.GUI.GUIKitchen.Me.transform);
		// Both widgets are attached under the kitchen GUI; the hint labels are later read from the
		// tutorial's gridObject.
		CS.GUI.GUIKitchen.Me.tutorial = (CS.GUI.GUITutorial)CareerScene.Widget(typeof(CS.GUI.GUITutorial), "Tutorial", CS.GUI.GUIKitchen.Me.transform);
		Sushi.Configuration.SushiCustomersConfiguration customers = Game.Configurations.Sushi.Customers;
		var shown = new List<string>();
		try
		{
			foreach (string language in new[] { "English", "Polish" })
			{
				Localization.language = language;
				// The hovered customer's pending order asks for the accept and decline keys, as its behaviour reads them.
				Game.Input.LeftClick.GetButtonDown(true, customers.AcceptActionHintLocKey);
				Game.Input.SortPrevious.GetButtonDown(true, customers.DeclineActionHintLocKey);
				foreach (CS.GUI.GUIInputTutorial hint in SpecialModeScene.Get<GameObject>(CS.GUI.GUIKitchen.Me.tutorial, "gridObject").GetComponentsInChildren<CS.GUI.GUIInputTutorial>())
				{
					shown.Add(SpecialModeScene.Get<AutoLocalizedText>(hint, "label").text);
				}
			}
		}
		finally
		{
			// Restores the default language even if a step throws, so later tests are not left in
			// Polish.
			Localization.language = "English";
		}

		// Each language shows decline before accept, even though accept was requested first.
		Assert.Equal(new[] { "Decline the order", "Accept the order", "Odrzuć zamówienie", "Przyjmij zamówienie" }, shown);
		Assert.Empty(errors.All);
	}
}
