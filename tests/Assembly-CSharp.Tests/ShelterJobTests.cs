using System.Linq;
using Configuration;
using Parcel;
using Shelter;
using Shelter.GUI.CaravanTrade;
using LanleTix;
using WI;
using Xunit;

[Collection("Engine")]
public class ShelterJobTests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void TheDayOpensOnTheDefaultSaveWithTheFirstFactionAndItsOrders()
	{
		ShelterService shelter = ShelterKitchen.Start();

		Assert.True(GameManager.DuringGame);
		Assert.Equal(GameState.Shelter, GameManager.Me.GameState);
		Assert.Equal(300f, PlayerStats.Me.Cash);
		Assert.Equal(new[] { 4501, 4502 }, TemporalSingleton<RecipesManager>.Me.knownRecipes.Select(r => r.ID).OrderBy(id => id));
		Assert.True(TemporalSingleton<ProductsManager>.Me.IsProductUnlocked(4001));
		Assert.False(TemporalSingleton<ProductsManager>.Me.IsProductUnlocked(4005));
		ShelterFaction faction = shelter.FactionsService.CurrentFaction;
		Assert.Equal(1, faction.Id);
		Assert.Equal(8, faction.Radiation);
		Assert.False(shelter.FactionsService.GetFaction(2).IsActive);
		Assert.Equal(3, faction.Orders.Count(o => o.State == FactionOrderState.Available));
	}

	[Fact]
	public void TheCaravanSellsWhatTheCashCoversRefusesTheRestAndItsParcelArrives()
	{
		ShelterService shelter = ShelterKitchen.Start();
		PricesConfigurationData.PriceData armadillo = Game.Configurations.Common.Prices.PricesConfigurationData
			.GetPriceDataCollection(PricesConfigurationData.ShopTab.Products, GameManager.Me.KitchenID).Single(p => p.Id == 4005);
		var offer = new GUICaravanTradeListElementProductData(armadillo, ShopItemOwnership.Caravan, element => { });

		Assert.True(offer.CanPerformAction());
		PlayerStats.Me.ChangeCash(-offer.DiscountedPrice * 5, PlayerStats.CashType.TRADE);
		shelter.Trade.AddBoughtItem(armadillo, 5);
		ParcelData parcel = shelter.Trade.ConvertBoughtItemsIntoParcel();

		Assert.Equal(260f, PlayerStats.Me.Cash);
		PlayerStats.Me.ChangeCash(-255f, PlayerStats.CashType.TRADE);
		Assert.False(offer.CanPerformAction());
		Assert.Same(parcel, Assert.Single(shelter.Parcels.IncomingParcels));
		// 60 s and 10 s for the one full batch of five items.
		Assert.Equal(70f, parcel.DeliveryDuration);
		shelter.ShelterTimeManager.UpdateDayTime(69f);
		Assert.Equal(ParcelState.Incoming, parcel.ParcelState);
		shelter.ShelterTimeManager.UpdateDayTime(2f);
		Assert.Equal(ParcelState.Pending, parcel.ParcelState);
		Assert.Same(parcel, Assert.Single(shelter.Parcels.PendingParcels));
	}
}

[Collection("Engine")]
public class ShelterSaveTests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void TheDayEndsIntoTheNextWithAQuickSaveThatLoadsBack()
	{
		ShelterService shelter = ShelterKitchen.Start();
		int day = shelter.ShelterTimeManager.CurrentDay;
		PlayerStats.Me.ChangeCash(-45f, PlayerStats.CashType.TRADE);
		shelter.FactionsService.CurrentFaction.Radiation = 6;
		shelter.LimitedProductManager.Add(4004, 3);

		shelter.DayFlow.EndDay();
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => !shelter.DayFlow.DuringNextDayCoroutine, 6000));
		Assert.Equal(day + 1, shelter.ShelterTimeManager.CurrentDay);
		PlayerStats.Me.ChangeCash(-100f, PlayerStats.CashType.TRADE);

		string path = System.IO.Path.Combine(Game.Saves.SavePath, "[Shelter] quicksave");
		if (!System.IO.File.Exists(path + Game.SaveLoadManager.SaveFileExtension))
		{
			// Until the save paths are joined with the system's separator (issue 18).
			path = Game.Saves.SavePath + "\\[Shelter] quicksave";
		}
		GameManager.Me.LoadGame(path, false);
		Assert.False(GameManager.DuringGame);
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => GameManager.DuringGame, Program.MaxFrames));

		shelter = Game.CurrentShelterGameService;
		Assert.Equal(GameState.Shelter, GameManager.Me.GameState);
		Assert.Equal(day + 1, shelter.ShelterTimeManager.CurrentDay);
		Assert.Equal(255f, PlayerStats.Me.Cash);
		Assert.Equal(6, shelter.FactionsService.CurrentFaction.Radiation);
		Assert.True(shelter.LimitedProductManager.TryGetProductCount(4004, out int meat));
		Assert.Equal(3, meat);
	}
}
