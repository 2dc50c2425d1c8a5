using System.Linq;
using Shelter;
using LanleTix;
using WI;
using Xunit;

[Collection("Engine")]
public class ShelterJob4Tests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void TheSandboxOpensWithEveryShelterRecipeProductBoosterAndPerkAndTheClockStandsStill()
	{
		ShelterService shelter = ShelterKitchen.Start(sandbox: true);

		Assert.Equal(GameState.ShelterSandbox, GameManager.Me.GameState);
		Assert.True(GameManager.Me.IsSandboxMode);
		Assert.True(TemporalSingleton<ProductsManager>.Me.IsProductUnlocked(4005));
		Assert.All(Game.Configurations.Common.Recipes.GetRecipesByContentID(new System.Collections.Generic.List<string> { "shelter" }),
			recipe => Assert.Contains(recipe, TemporalSingleton<RecipesManager>.Me.knownRecipes));
		Assert.Equal(999, shelter.Farm.GetBoosterCount(Booster.Types.C60));
		Assert.True(ShelterSkillSystem.Me.GetShelterAvailablePerks().Single().IsUnlock);
		var time = shelter.ShelterTimeManager;
		var before = time.CurrentDateTime;
		time.UpdateDayTime(100f);
		Assert.Equal(before, time.CurrentDateTime);
	}

	[Fact]
	public void TheDayRunsOutIntoCleanupWithTheEndOfDayToastAndThenEndsIntoTheNext()
	{
		ShelterService shelter = ShelterKitchen.Start();
		int day = shelter.ShelterTimeManager.CurrentDay;
		var toasts = TemporalSingleton<Shelter.GUI.GUIMainMessageToastsController>.Me;

		shelter.ShelterTimeManager.UpdateDayTime(1799f);
		Assert.Equal(ShelterDayPhase.Regular, shelter.ShelterDayFlowManager.CurrentPhase);
		shelter.ShelterTimeManager.UpdateDayTime(1f);

		Assert.Equal(ShelterDayPhase.RegularCleanup, shelter.ShelterDayFlowManager.CurrentPhase);
		GUIMainMessageToast toast = Assert.Single(toasts.GetComponentsInChildren<GUIMainMessageToast>());
		Assert.Equal("shelter_toast_endOfDay", toast.GetComponentInChildren<AutoLocalizedTextMeshProUGUI>().text);
		// The toast fades in, stays and goes.
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => toast == null, 2000));
		shelter.ShelterTimeManager.UpdateDayTime(300f);
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => !shelter.DayFlow.DuringNextDayCoroutine, 6000));
		Assert.Equal(day + 1, shelter.ShelterTimeManager.CurrentDay);
		Assert.Equal(ShelterDayPhase.Regular, shelter.ShelterDayFlowManager.CurrentPhase);
	}
}
