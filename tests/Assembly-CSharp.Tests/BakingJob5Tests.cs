using System;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Baking;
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
	public void FlourAndButterBoughtInCookBayComeInTheParcelAsBagsPouredIntoTheBowlAndKneadedIntoADough()
	{
		BakingService baking = BakingKitchen.Enter();
		InteractableDoorController door = BakingKitchen.Door();
		KneadingMachineStand machine = BakingKitchen.KneadingMachine();
		KneadingMachineContainer bowl = BakingKitchen.Bowl();
		foreach (int id in new[] { 2002, 2004 })
		{
			baking.ShopCart.AddProductToCart(new ParcelElementData(baking.Shop.GetAvailableProducts(ShopTab.BakingProducts).Single(price => price.Id == id), 1));
		}
		PlayerStats.Me.ChangeCash(20f, PlayerStats.CashType.PROFIT);
		ParcelBox box = BakingKitchen.TakeParcel(baking, door);
		ActionsManager.Me.Throw(box);
		EngineLoop.Step();

		var poured = new Dictionary<int, float>();
		while (box != null)
		{
			// The player takes each bag out and pours it away from the door and the bag thrown before.
			Player.Me.transform.position = new Vector3(3f + poured.Count, 1f, 3f);
			box.OnLeftClick();
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is InfiniteProduct held && !held.IsMoving, 300));
			var bag = (InfiniteProduct)Player.Me.ActiveMovable;
			bowl.transform.position = bag.transform.position - new Vector3(0f, 0.5f, 0f);
			// Turned over above the bowl, the bag pours until about half a kilo is in, or it is empty.
			bag.transform.rotation = Quaternion.Euler(180f, 0f, 0f);
			Assert.True(EngineLoop.StepUntil(() => Poured(bowl, bag.ID) >= Math.Min(450f, bag.group.stats.quantity * 0.9f), 1200));
			bag.transform.rotation = Quaternion.identity;
			EngineLoop.Step(30);
			poured[bag.ID] = Poured(bowl, bag.ID);
			Assert.Equal(bag.group.stats.quantity - bag.stats.quantity, poured[bag.ID], 0);
			ActionsManager.Me.Throw(bag);
			EngineLoop.Step();
		}
		Assert.Equal(new[] { 2002, 2004 }, poured.Keys.OrderBy(id => id));

		machine.MainSpawnPoint.RegisterMovable(bowl);
		var hook = new GameObject("Hook").AddComponent<DummyMovable>();
		hook.gameObject.AddComponent<Hook>();
		machine.GetComponentsInChildren<SpawnPoint>()[1].RegisterMovable(hook);
		machine.GetComponentInChildren<Switch>().ProcessClick();

		RawDough dough = UnityEngine.Object.FindObjectOfType<RawDough>();
		Assert.Same(bowl.MainSpawnPoint, dough.OwnerSpawnPoint);
		Assert.Equal(poured[2002], dough.DoughIngredients[2002], 0);
		Assert.Equal(poured[2004], dough.DoughIngredients[2004], 0);
	}

	private static float Poured(Container bowl, int id)
	{
		return bowl.virtualProductPartStats.Where(stats => stats.productID == id).Sum(stats => stats.quantity);
	}
}
