using System.Linq;
using Parcel;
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

	[Fact]
	public void AParcelAtTheDoorPutsLimitedProductsInStockAndTheRestInABoxInTheHand()
	{
		ShelterService shelter = ShelterKitchen.Start();
		var chute = ShelterKitchen.ParcelChute();
		var door = chute.GetComponent<CS.InteractableDoor.InteractableDoorController>();
		// Potatoes are kept on a stock shelf (two there from a harvest); beans are not.
		shelter.LimitedProductManager.Add(4001, 2);
		var prices = Game.Configurations.Common.Prices;
		shelter.Trade.AddBoughtItem(prices.GetPriceData(4001, AssetBundleType.PRODUCTS), 3);
		shelter.Trade.AddBoughtItem(prices.GetPriceData(4003, AssetBundleType.PRODUCTS), 2);
		ParcelData parcel = shelter.Trade.ConvertBoughtItemsIntoParcel();
		UnityEngine.EngineLoop.Step(2);
		Assert.False(door.IsAnyInteraction);

		shelter.ShelterTimeManager.UpdateDayTime(parcel.DeliveryDuration);
		Assert.Equal(ParcelState.Pending, parcel.ParcelState);
		Assert.Equal("shelter_toast_parcelReady", TemporalSingleton<Shelter.GUI.GUIMainMessageToastsController>.Me
			.GetComponentInChildren<AutoLocalizedTextMeshProUGUI>().text);
		UnityEngine.EngineLoop.Step(2);
		Assert.Same(chute, door.CurrentAvailableInteraction);
		door.OnLeftClick();
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => Player.Me.ActiveMovable != null, 600));

		Assert.Equal(ParcelState.Received, parcel.ParcelState);
		Assert.True(shelter.LimitedProductManager.TryGetProductCount(4001, out int potatoes));
		Assert.Equal(5, potatoes);
		var box = Assert.IsType<ParcelBox>(Player.Me.ActiveMovable);
		ParcelElementData beans = Assert.Single(box.ItemsInParcel);
		Assert.Equal(4003, beans.PriceData.Id);
		Assert.Equal(2, beans.Quantity);
		UnityEngine.EngineLoop.Step(1);
		Assert.False(door.IsAnyInteraction);
	}
}
