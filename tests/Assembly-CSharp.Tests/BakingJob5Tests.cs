using System;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Baking;
using Baking.GUI.Hovers;
using Baking.Interactions;
using CS.InteractableDoor;
using Parcel;
using UnityEngine;
using WI;
using Xunit;
using ShopTab = Configuration.PricesConfigurationData.ShopTab;

[Collection("Engine")]
public class BakingJob5Tests : IDisposable
{
	public void Dispose()
	{
		EngineLoop.FrameTime = 1f / 60f;
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void EveryIngredientBoughtInCookBayIsPouredFromItsCartonOrBagIntoAKneadingBowlAndTheSpongeOnesAreKneadedIntoABatter()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		InteractableDoorController door = BakingKitchen.Door();
		KneadingMachineStand machine = BakingKitchen.KneadingMachine();
		KneadingMachineContainer spongeBowl = BakingKitchen.Bowl();
		KneadingMachineContainer otherBowl = BakingKitchen.Bowl();
		// The sponge's share of each ingredient (flour 40%, sugar, egg white and milk 20% each): the
		// egg white carton holds 30 ml.
		var sponge = new Dictionary<int, float> { { 2002, 50f }, { 2003, 25f }, { 2000, 25f }, { 2005, 25f } };
		List<int> shipped = Game.Configurations.Common.Products.AllProducts.Select(group => group.id).Where(id => id >= 2000 && id < 2100).ToList();
		foreach (var price in baking.Shop.GetAvailableProducts(ShopTab.BakingProducts))
		{
			baking.ShopCart.AddProductToCart(new ParcelElementData(price, 1));
		}
		PlayerStats.Me.ChangeCash(100f, PlayerStats.CashType.PROFIT);
		ParcelBox box = BakingKitchen.TakeParcel(baking, door);
		ActionsManager.Me.Throw(box);
		EngineLoop.Step();

		var poured = new Dictionary<int, float>();
		while (box != null)
		{
			// The player takes each carton or bag out and pours it away from the door and the one
			// thrown before, the sponge ones into the machine's bowl, the others into another bowl.
			Player.Me.transform.position = new Vector3(3f + poured.Count, 1f, 3f);
			box.OnLeftClick();
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is InfiniteFluidProduct held && !held.IsMoving, 300));
			var bag = (InfiniteFluidProduct)Player.Me.ActiveMovable;
			KneadingMachineContainer bowl = sponge.ContainsKey(bag.ID) ? spongeBowl : otherBowl;
			float wanted = sponge.TryGetValue(bag.ID, out float share) ? share : Math.Min(50f, bag.group.stats.quantity * 0.9f);
			// Tipped over the bowl a little past level, it pours slowly until the wanted share
			// has left it; what the kneading machine reads of the bowl then holds it.
			bag.transform.rotation = Quaternion.Euler(100f, 0f, 0f);
			bowl.transform.position = bag.transform.Find("Spout").position - new Vector3(0f, 0.5f, 0f);
			Assert.True(EngineLoop.StepUntil(() => bag.group.stats.quantity - bag.stats.quantity >= wanted, 1200));
			bag.transform.rotation = Quaternion.identity;
			EngineLoop.Step(60);
			poured[bag.ID] = Poured(bowl, bag.ID);
			Assert.True(poured[bag.ID] > 0f);
			ActionsManager.Me.Throw(bag);
			EngineLoop.Step();
			bowl.transform.position = new Vector3(-5f, 0f, -5f);
		}
		Assert.Equal(shipped.OrderBy(id => id), poured.Keys.OrderBy(id => id));

		machine.MainSpawnPoint.RegisterMovable(spongeBowl);
		var hook = new GameObject("Hook").AddComponent<DummyMovable>();
		hook.gameObject.AddComponent<Hook>();
		machine.GetComponentsInChildren<SpawnPoint>()[1].RegisterMovable(hook);
		machine.GetComponentInChildren<Switch>().ProcessClick();
		EngineLoop.Step();

		ProductPartStats batter = Assert.Single(spongeBowl.virtualProductPartStats);
		Assert.True(batter.takenFlavours.ContainsKey(Game.Configurations.Baking.Common.BatterID));
		Assert.Equal(1, Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(batter.GetFluidIngredients(batter.quantity)));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void MilkPouredOnAPieceIsShownInThePouringWindowAsARowOfThePieceWithTheMilksIcon()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		var monitor = (PouringWindowController)CareerScene.Widget(typeof(PouringWindowController), "Pouring", CS.GUI.GUIKitchen.Me.transform);
		ProductPart tomato = Career2CheckoutTests.Part(1, new Vector3(1f, 0f, 1f));

		// What a piece reports when milk pours on it.
		monitor.ReportPouring(tomato, null, 2005);

		var window = (PouringAutoHover)monitor.ActiveWindow;
		PouringAutoHoverElement row = Assert.Single(window.transform.Find("contentParent").GetComponentsInChildren<PouringAutoHoverElement>());
		Assert.Equal(1, row.TargetProducts.id);
		Assert.Equal("Tomato", row.transform.Find("productName").GetComponent<AutoLocalizedTextMeshProUGUI>().text);
		Transform milkIcon = row.transform.Find("pouredProductIcon");
		Assert.True(milkIcon.gameObject.activeSelf);
		Assert.Same(ProductsManager.Me.GetProductGroup(2005).GetIcon(), milkIcon.GetComponent<UnityEngine.UI.Image>().sprite);
		Assert.Empty(errors.All);
	}

	private static float Poured(Container bowl, int id)
	{
		// What the kneading machine reads of the bowl's contents.
		return bowl.GetConainerContentsBakingStats().Where(stats => stats.ProductID == id).Sum(stats => stats.Volume);
	}
}
