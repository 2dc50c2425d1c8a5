/*
 * Drives whole kitchen scenarios through the engine loop: accepting and delivering a Pastry
 * Express special order, unpacking a CookBay parcel, setting the oven knobs, swapping dispenser
 * moulds and filling a cookie tray. Each test enters a fresh kitchen and acts through clicks, key
 * presses and picks. It then steps frames until a condition holds, with a cap on the steps, and
 * asserts that nothing was logged as an error. Some tests raise the frame time to one second to
 * pass through long stretches of game time, so Dispose puts it back to 1/60.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Baking;
using Baking.GameplayFlow;
using Baking.GUI.PhoneUI;
using Baking.GUI.PhoneUI.CookBay;
using Baking.GUI.PhoneUI.PastryExpress;
using Baking.Interactions;
using CS.InteractableDoor;
using Parcel;
using UnityEngine;
using UnityEngine.UI;
using WI;
using Xunit;
using ShopTab = Configuration.PricesConfigurationData.ShopTab;

[Collection("Engine")]
public class BakingJob4Tests : IDisposable
{
	public void Dispose()
	{
		// Restores the default step, because two of these tests run whole game hours in one-second
		// frames.
		EngineLoop.FrameTime = 1f / 60f;
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void ASpecialOrderAcceptedInPastryExpressIsPaidForItsCakeHandedOverAtTheDoorOnItsDayWithAnotherCakeInTheKitchen()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		PhoneController phone = BakingKitchen.Phone();
		InteractableDoorController door = BakingKitchen.Door();
		// With one-second frames, the cap of 1200 steps allows up to 1200 seconds of game time for
		// a pending order to appear.
		EngineLoop.FrameTime = 1f;
		Assert.True(EngineLoop.StepUntil(() => baking.SpecialOrders.FindSpecialOrders(SpecialOrderState.Pending).Count > 0, 1200));
		IBakingSpecialOrderRead order = baking.SpecialOrders.FindSpecialOrders(SpecialOrderState.Pending).Single();
		// The order's single hashtag requirement decides which sponge is baked for it further
		// down.
		string taste = order.GetOrderRequirements<BakingSpecialOrderHashtagsRequirement>().Single().Hashtags.Single();
		Assert.Equal(8, order.GetOrderRequirements<BakingSpecialOrderPortionsRequirement>().Single().MinimumPortionCount);
		// The player opens Pastry Express on the phone, turns to its pending orders and accepts it.
		phone.GetComponentInChildren<MobileAppButton>().button.onClick.Invoke();
		EngineLoop.Step();
		// The first button on the app's opening view turns to the pending orders list.
		phone.CurrentApp.CurrentView.GetComponentsInChildren<Button>()[0].onClick.Invoke();
		var row = phone.CurrentApp.CurrentView.GetComponentInChildren<SpecialOrderPendingElement>();
		Assert.Contains(order.BakeBucksReward.ToString(), row.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
		// The third button on the order's row accepts it, which moves the order to Ongoing and
		// hides the row.
		row.GetComponentsInChildren<Button>()[2].onClick.Invoke();
		Assert.Equal(SpecialOrderState.Ongoing, order.OrderState);
		Assert.False(row.gameObject.activeSelf);
		BakingKitchen.EndDay();
		EngineLoop.FrameTime = 1f;
		// After the day ends, game time runs until this order becomes the one waiting for checkout
		// at the door.
		Assert.True(EngineLoop.StepUntil(() => baking.SpecialOrders.CurrentCheckoutSpecialOrderRead == order, 2400));
		// Goes back to 60 frames a second, so the picking and clicking below move at normal speed.
		EngineLoop.FrameTime = 1f / 60f;
		// Picks the sponge that matches the taste: "#sweet" gives 2003, "#chocolate" gives 2006
		// and any other hashtag gives 2007.
		Cake cake = BakingKitchen.BakedSponge(taste == "#sweet" ? 2003 : taste == "#chocolate" ? 2006 : 2007);
		// Another cake stands in its form in the kitchen while the player picks up and throws a bag.
		BakingKitchen.Form(2101).AddIngredients(new Dictionary<int, float> { { 2002, 400f }, { 2003, 200f }, { 2000, 200f }, { 2005, 200f } });
		// The bag is picked and thrown so the player's hands are empty again, and the door offers
		// no interaction while nothing is carried.
		var bag = (InfiniteProduct)ProductsManager.Me.CreateProduct(2002, new Vector3(1f, 0f, 1f), Vector3.one);
		Assert.True(ActionsManager.Me.Pick(bag));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)bag, 600));
		ActionsManager.Me.Throw(bag);
		EngineLoop.Step();
		Assert.Null(Player.Me.ActiveMovable);
		Assert.Null(door.CurrentAvailableInteraction);
		// The cake stands on the counter: the player takes it and clicks the door with it.
		BakingKitchen.Counter(new Vector3(0f, 0.9f, 2f)).RegisterMovable(cake);
		cake.transform.position = new Vector3(0f, 0.9f, 2f);
		EngineLoop.Step(30);
		PlayerInput.ClickOn(cake);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)cake && !cake.IsMoving, 600));
		float bucks = 0f;
		// Adds up only the SPECIALORDERS cash changes, so the total can be compared with the
		// order's reward.
		PlayerStats.Me.OnCashChanged += (delta, type) => bucks += type == PlayerStats.CashType.SPECIALORDERS ? delta : 0f;
		int perkPoints = baking.PlayerStats.PerkPoints;

		PlayerInput.ClickOn(door);
		EngineLoop.Step();

		// Compared with == rather than Assert.Null, so that a cake destroyed on handover counts as
		// gone.
		Assert.True(cake == null);
		Assert.Null(Player.Me.ActiveMovable);
		Assert.Null(baking.SpecialOrders.CurrentCheckoutSpecialOrderRead);
		Assert.Equal(SpecialOrderArchiveState.Completed, order.ArchiveState);
		Assert.Equal(order.BakeBucksReward, bucks);
		// Delivering the special order earns 2 perk points on top of those held before.
		Assert.Equal(perkPoints + 2, baking.PlayerStats.PerkPoints);
		BakingSpecialOrderCheckoutData rating = baking.SpecialOrders.FindSpecialOrderCheckoutData(order.OrderUniqueID);
		Assert.True(rating.CakeDelivered);
		Assert.Empty(rating.FailedRequirements);
		Assert.True(rating.OrderCakeCustomerScore > 0);
		Assert.True(rating.OrderReactions.Values.Sum() > 0);
		// Each reaction in the order's rating must be exactly what the player's stats hold for the
		// SpecialOrders source.
		Assert.All(rating.OrderReactions, reaction => Assert.Equal(reaction.Value, baking.PlayerStats.GetGatheredReactionsBySourceType(reaction.Key, SocialReactionSource.SpecialOrders)));
		// After the handover the phone must still show the Pastry Express special orders view, and
		// that view must be active.
		Assert.IsType<PastryExpressApp>(phone.CurrentApp);
		Assert.IsType<SpecialOrdersView>(phone.CurrentApp.CurrentView);
		Assert.True(phone.CurrentApp.CurrentView.Active);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ACookBayParcelTakenInAtTheDoorIsOpenedIntoTheBoughtFormsAndCookieTray()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		InteractableDoorController door = BakingKitchen.Door();
		// Puts one of every product from the Forms tab into the cart, so the parcel holds the full
		// set of forms.
		foreach (var form in baking.Shop.GetAvailableProducts(ShopTab.Forms))
		{
			baking.ShopCart.AddProductToCart(new ParcelElementData(form, 1));
		}
		// Gives the player 50 PROFIT cash before the parcel is taken in at the door.
		PlayerStats.Me.ChangeCash(50f, PlayerStats.CashType.PROFIT);
		ParcelBox box = BakingKitchen.TakeParcel(baking, door);
		Assert.Empty(baking.Parcels.PendingParcels);
		var unpacked = new List<IMovable>();
		ActionsManager.Me.Throw(box);
		// Each left click takes one item out of the box into the player's hand; the box destroys
		// itself once empty, which ends the loop.
		while (box != null)
		{
			box.OnLeftClick();
			unpacked.Add(Player.Me.ActiveMovable);
			// The frames let the item reach the hand before it is thrown aside, which frees the
			// hand for the next click.
			EngineLoop.Step(2);
			ActionsManager.Me.Throw(Player.Me.ActiveMovable);
			EngineLoop.Step();
		}

		// The three forms come out in any order, so their IDs are sorted before comparing.
		Assert.Equal(new[] { 2100, 2101, 2102 }, unpacked.Cast<IBakingForm>().Select(form => form.FormID).OrderBy(id => id));
		Assert.IsType<DummyBakingForm>(unpacked.Cast<IBakingForm>().Single(form => form.FormID == 2102));
		ContainerBakingForm round = unpacked.OfType<ContainerBakingForm>().Single(form => form.FormID == 2100);
		// The unpacked round form holds 8 portions, and its dough slot points back to that form.
		Assert.Equal(8f, round.DoughSlot.FormPortionMaxCount);
		Assert.Same(round, round.DoughSlot.OwnerContainerBakingForm);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ThePlayerSetsTheOvensTemperatureAndTimerWithItsKnobsAndItHeatsOnceHeStepsBack()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		BakingOvenController oven = BakingKitchen.Oven();
		// One frame lets the freshly entered oven set itself up before its knobs are clicked.
		EngineLoop.Step();

		// Clicking a knob puts the game into context mode, which locks the oven's activation until
		// the player leaves it.
		oven.TemperatureInteractable.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => oven.ActivaionIsLocked, 10));
		Press(KeyCode.PageUp);
		Assert.Equal(180f, oven.TemperatureInteractable.CurrentValue);
		// The knob now reads 180, but the oven does not heat while the player is still at the
		// knob.
		Assert.Equal(0f, oven.Temperature);
		Press(KeyCode.Mouse1);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 60));
		// Stepping back with only the temperature set still leaves the oven cold, because no timer
		// is running.
		Assert.Equal(0f, oven.Temperature);

		oven.TimerInteractable.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => oven.ActivaionIsLocked, 10));
		Press(KeyCode.PageUp);
		Press(KeyCode.PageUp);
		// Two presses of PageUp set the timer knob to 1200.
		Assert.Equal(1200f, oven.TimerInteractable.CurrentValue);
		Press(KeyCode.Mouse1);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 60));

		// Once both knobs are set and the player steps back, the oven heats to the chosen 180.
		Assert.Equal(180f, oven.Temperature);
		// Sixty frames of 1/60 second make one second of game time, so the timer must have started
		// counting down.
		EngineLoop.Step(60);
		Assert.True(oven.TimerInteractable.CurrentValue < 1200f);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheDoughDispenserInHandTakesTheSquareMouldClickedOnAndLeavesItsRoundOneThere()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		BakingDoughDispenser dispenser = BakingKitchen.DoughDispenser(2100);
		// The dispenser starts with its round mould attached as a child.
		BakingDoughDispenserAttachment round = dispenser.GetComponentInChildren<BakingDoughDispenserAttachment>();
		BakingDoughDispenserAttachment square = BakingKitchen.Mould(2101);
		// The square mould is placed near the player so that clicking it works with the dispenser
		// in hand.
		square.transform.position = new Vector3(0.5f, 0f, 0.5f);
		Assert.True(ActionsManager.Me.Pick(dispenser));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)dispenser, 600));

		square.OnLeftClick();
		// The swap happens in context mode: the game first enters it and then leaves it once the
		// moulds have traded places.
		Assert.True(EngineLoop.StepUntil(() => ContextStrategyController.Me.IsCurrentContextMode, 10));
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 600));

		Assert.Equal(2101, dispenser.CurrentFormID);
		Assert.True(square.transform.IsChildOf(dispenser.transform));
		Assert.False(round.transform.IsChildOf(dispenser.transform));
		Assert.Same(dispenser, Player.Me.ActiveMovable);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ShortcrustDoughInHandFillsTheShippedCookieTraysSlotsWithCookiesOfAPortionEach()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		// Spawns the cookie tray (form 2102) directly, without going through the shop.
		var tray = (DummyBakingForm)Game.KitchenServices.ObjectsFactory.CreateDummy(2102, new Vector3(0.5f, 0f, 0.5f), Quaternion.identity);
		EngineLoop.Step();
		// The three ingredients add up to 250 + 150 + 100 = 500 ml. The kneaded dough goes
		// straight into the player's hand.
		RawDough dough = BakingProductStats.GetBakingProductStats(new Dictionary<int, float> { { 2002, 250f }, { 2004, 150f }, { 2001, 100f } }).KneadDough(Player.Me.MainSpawnPoint);
		Assert.Same(dough, Player.Me.ActiveMovable);

		// Four clicks are made, but the tray has only three slots, so the last click has no free
		// slot to fill.
		for (int i = 0; i < 4; i++)
		{
			tray.OnLeftClick();
		}

		List<Cake> cookies = tray.DoughSlots.Select(slot => slot.CurrentCake).ToList();
		Assert.Equal(3, cookies.Count(cookie => cookie != null));
		Assert.All(cookies, cookie => Assert.StartsWith("Cookie", cookie.name));
		Assert.Equal(new List<int> { 2 }, cookies[0].GetCakeDoughLayersIDs());
		// Each cookie takes 36 ml of dough, so 500 − 3 × 36 = 392 ml is left in hand.
		Assert.Equal(500f - 3 * 36f, dough.MillilitersVolume, 1);
		Assert.True(Baking.Checkout.BakingCheckoutAnalyzer.IsCookiesOnly(cookies));
		// Heating the cookie at 180 for its preferred baking time bakes it in one call.
		cookies[0].ModifyBakePoints(180f, cookies[0].BakingParameters.PreferredSecondsTime);
		Assert.True(cookies[0].IsBaked());
		Assert.Empty(errors.All);
	}

	/// <summary>
	/// Holds the key down for one frame and releases it in the next, so the game sees exactly one
	/// press.
	/// </summary>
	private static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		EngineLoop.Step();
		Input.SetKey(key, false);
		EngineLoop.Step();
	}
}
