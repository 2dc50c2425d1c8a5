using System;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Baking;
using Baking.GameplayFlow;
using CS.GUI;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingJobByHandTests : IDisposable
{
	public void Dispose()
	{
		EngineLoop.FrameTime = 1f / 60f;
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void TwoBakedSpongesAreFilledStackedCoveredToppedCreamedAndGivenAFigurineByThePlayersClicks()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		Cake bottom = Put(BakingKitchen.BakedSponge(), 0f);
		Cake top = Put(BakingKitchen.BakedSponge(), 0.6f);
		var fillingSyringe = Put(Tool(2404), -0.6f);
		Product jam = LanleTix.TemporalSingleton<ProductsManager>.Me.CreateProduct(2010, BakingKitchen.Counter(At(-1.2f)), false);
		var spatula = Put(Tool(2402), 1.2f);
		CakeCoveringDispenser icing = BakingKitchen.CoveringDispenser("chocolate_icing", At(1.8f));
		var shaker = Put(Tool(2403), -1.8f);
		LooseProductsDispenser sprinkles = BakingKitchen.ToppingDispenser(2008, At(-2.4f));
		var pastrySyringe = Put(Tool(2405), 2.4f);
		FigurinesDrawer drawer = BakingKitchen.FigurinesDrawer(2850, At(3f));
		EngineLoop.Step(30);
		Dictionary<string, float> hashtags = bottom.GetAllHashtags();
		float points = bottom.GetInteractionPoints();

		// The filling syringe takes strawberry jam from its jar and fills the bottom sponge.
		Take(fillingSyringe);
		Use(jam);
		Use(bottom);
		Assert.Equal(2010, bottom.FillingProductID);
		Assert.True(bottom.GetAllHashtags()["#fruity"] > 0f);
		PutDown();

		// The other sponge goes on top of it.
		Take(top);
		Use(bottom);
		Assert.Same(top, bottom.StackingComponent.StackedCake);
		Assert.Equal(2 * hashtags["#sweet"], bottom.GetAllHashtags()["#sweet"]);

		// The spatula takes chocolate icing at its dispenser for each side of the top sponge.
		Take(spatula);
		Use(icing);
		PlayerInput.ClickOn(top.DecorationComponent.TopCovering);
		Assert.True(EngineLoop.StepUntil(() => top.DecorationComponent.TopCovering.CoveringApplied, 120));
		EngineLoop.Step(60);
		Use(icing);
		Vector3 toPlayer = Camera.main.transform.position - top.transform.position;
		toPlayer.y = 0f;
		PlayerInput.AimAt(top.transform.position + toPlayer.normalized * 0.1f);
		PlayerInput.Click();
		Assert.True(EngineLoop.StepUntil(() => top.DecorationComponent.SideCovering.CoveringApplied, 120));
		EngineLoop.Step(60);
		Assert.Equal(new[] { "chocolate_icing", "chocolate_icing" }, top.DecorationComponent.GetCoveringsNames());
		Assert.Contains("#chocolate", bottom.GetAllHashtags().Keys);
		Assert.Equal(points + 2 * 10f, bottom.GetInteractionPoints());
		PutDown();

		// The shaker takes sprinkles at their dispenser and is shaken over the stack's top.
		Take(shaker);
		Use(sprinkles);
		Use(top);
		float sweet = bottom.GetAllHashtags()["#sweet"];
		points = bottom.GetInteractionPoints();
		Assert.True(PlayerInput.Hold(0, () => top.DecorationComponent.HasAnyTopping, 120));
		EngineLoop.Step(30);
		Leave();
		Assert.True(bottom.GetAllHashtags()["#sweet"] > sweet);
		Assert.True(bottom.GetInteractionPoints() > points);
		PutDown();

		// The pastry syringe pipes a rosette of cream on it while the special action is held.
		Take(pastrySyringe);
		Use(top);
		points = bottom.GetInteractionPoints();
		Input.SetKey(KeyCode.F, true);
		EngineLoop.Step(60);
		Input.SetKey(KeyCode.F, false);
		EngineLoop.Step(30);
		Leave();
		Assert.True(top.DecorationComponent.HasWhippedCream);
		Assert.Equal(points + 1f, bottom.GetInteractionPoints());
		PutDown();

		// A candle from the figurines drawer is set on the top sponge.
		Take(drawer.GetComponentInChildren<DecorationItem>());
		PlayerInput.AimAt(top.DecorationComponent.TopCovering);
		PlayerInput.Click();
		EngineLoop.Step(60);
		Assert.True(top.DecorationComponent.HasAdditionalObjects);
		Assert.Contains("#tall", bottom.GetAllHashtags().Keys);
		Assert.Equal(points + 1f + 5f, bottom.GetInteractionPoints());
		Assert.Null(Player.Me.ActiveMovable);
		Assert.Equal("#fancy", bottom.GetCakeComplexity());
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheDaysTwoMiniChallengesAppearInTheMorningAndStackingTwoSpongesMeetsTheStackOne()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		Assert.Equal(new[] { 37800f, 39600f }, baking.MiniChallenges.ActiveMiniChallenges.Select(challenge => challenge.ActiveTime).OrderBy(time => time));
		Cake bottom = Put(BakingKitchen.BakedSponge(), 0f);
		Cake top = Put(BakingKitchen.BakedSponge(), 0.6f);
		var met = new List<BakingMiniChallenge>();
		baking.MiniChallenges.MiniChallengeCompleted += met.Add;
		EngineLoop.FrameTime = 1f;
		Assert.True(EngineLoop.StepUntil(() => Game.CurrentBakingGameService.BakingTime.CurrentDaySpan.TotalHours >= 11.01, 600));
		EngineLoop.FrameTime = 1f / 60f;

		Take(top);
		Use(bottom);

		BakingMiniChallenge stack = Assert.Single(met);
		Assert.IsType<BakingMiniChallengeCakeStackRequirement>(Assert.Single(stack.ChallengeRequirements));
		Assert.True(stack.Completed);
		Assert.IsType<BakingMiniChallengeCakeToppingRequirement>(Assert.Single(Assert.Single(baking.MiniChallenges.ActiveMiniChallenges).ChallengeRequirements));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void EggWhitePouredIntoTheBowlIsWhiskedByTheKneadingMachineIntoWhippedEggWhite()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		KneadingMachineStand machine = BakingKitchen.KneadingMachine();
		machine.transform.position = At(1.2f);
		KneadingMachineContainer bowl = Put(BakingKitchen.Bowl(), 0f);
		var whisk = Put(Game.KitchenServices.ObjectsFactory.CreateDummy(2400, Vector3.zero, Quaternion.identity), -0.6f);
		Product eggWhite = LanleTix.TemporalSingleton<ProductsManager>.Me.CreateProduct(2000, BakingKitchen.Counter(At(-1.2f)), false);
		EngineLoop.Step(30);

		// The egg white carton is tipped over the bowl until it is empty.
		Take(eggWhite);
		PlayerInput.ClickOn(bowl);
		Assert.True(EngineLoop.StepUntil(() => ((InfiniteProduct)eggWhite).Quantity == 0, 600));
		Leave();
		PutDown();

		// The whisk goes on the machine, then the bowl, and the switch is turned.
		Take(whisk);
		PutDown(machine.GetComponentsInChildren<SpawnPoint>()[1]);
		Take(bowl);
		PutDown(machine.MainSpawnPoint);
		PlayerInput.ClickOn(machine.GetComponentInChildren<Switch>());
		Assert.True(EngineLoop.StepUntil(() => bowl.GetConainerContentsBakingStats().Any(stats => stats.ProductID == 2166), 300));

		Assert.True(Assert.Single(bowl.GetConainerContentsBakingStats()).Volume > 0f);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void SpongeBatterPouredFromTheBowlIntoTheDoughDispenserIsDispensedIntoTheDeepFryersBasketAndFried()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		BakingDeepFryerBasket basket = BakingKitchen.DeepFryer(At(1.2f));
		BakingDoughDispenser dispenser = Put(BakingKitchen.DoughDispenser(2100), 0f);
		dispenser.EmptyContent();
		var mould = Put(Game.KitchenServices.ObjectsFactory.CreateDummy(2112, Vector3.zero, Quaternion.identity), -0.6f);
		// A bowl of sponge batter as the kneading machine leaves it.
		KneadingMachineContainer bowl = Put(BakingKitchen.Bowl(), -1.2f);
		var sponge = new Dictionary<int, float> { { 2002, 1200f }, { 2003, 600f }, { 2000, 600f }, { 2005, 600f } };
		ProductPartStats batter = sponge.Select(ingredient =>
		{
			ProductGroup product = Game.Configurations.Common.Products.AllProducts.First(group => group.id == ingredient.Key);
			return product.stats.CloneToPartStats(product.id, product.type, ingredient.Value);
		}).ToList().CreateFluid(true);
		bowl.AddFluidToContainer(batter, batter.quantity, batter.temperature);
		EngineLoop.Step(30);

		// The bowl is held over the dispenser and tipped until it is empty.
		Take(bowl);
		PlayerInput.ClickOn(dispenser);
		Input.SetKey(KeyCode.Keypad8, true);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));
		Input.SetKey(KeyCode.Keypad8, false);
		EngineLoop.Step(60);
		Assert.Equal(0f, bowl.FluidsQuantity);
		Assert.Equal(1, Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(dispenser.CurrentRawDoughIngredients));
		Assert.Equal(3000f, dispenser.CurrentRawDoughIngredients.Values.Sum(), 1);
		PutDown();

		// The dispenser takes the small round mould, and dispenses into both slots of the basket.
		Take(dispenser);
		Use(mould);
		Assert.Same(mould, dispenser.CurrentAttachment);
		PlayerInput.ClickOn(basket);
		EngineLoop.Step(60);
		PlayerInput.Click();
		EngineLoop.Step(90);
		PlayerInput.Click();
		EngineLoop.Step(90);
		Leave();
		List<Cake> cakes = basket.GetAllDoughSlots().Select(slot => slot.CurrentCake).ToList();
		Assert.Equal(2, cakes.Count(cake => cake != null));
		Assert.All(cakes, cake => Assert.Equal(new List<int> { 1 }, cake.GetCakeDoughLayersIDs()));

		// The fryer is filled with oil and switched on: the basket goes down into it and fries both
		// (they are done in some five minutes).
		PlayerInput.ClickOn(basket.transform.parent.GetComponentInChildren<FrierButton>());
		EngineLoop.Step(60);
		PlayerInput.ClickOn(basket.transform.parent.GetComponentInChildren<Switch>());
		Assert.True(EngineLoop.StepUntil(() => basket.CurrentBasketState == BakingDeepFryerBasket.BasketState.Down, 120));
		Assert.True(EngineLoop.StepUntil(() => cakes.All(cake => cake.BakePoints > 0f), 60));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AKneadedDoughTakenInHandIsPutIntoTheDoughDispenser()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		BakingDoughDispenser dispenser = Put(BakingKitchen.DoughDispenser(2100), 0f);
		dispenser.EmptyContent();
		var shortcrust = new Dictionary<int, float> { { 2002, 250f }, { 2004, 150f }, { 2001, 100f } };
		RawDough dough = BakingProductStats.GetBakingProductStats(shortcrust).KneadDough(BakingKitchen.Counter(At(-0.6f)));
		dough.transform.position = At(-0.6f);
		EngineLoop.Step(30);

		Take(dough);
		PlayerInput.ClickOn(dispenser);
		Assert.True(EngineLoop.StepUntil(() => dough == null, 120));

		Assert.Equal(2, Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(dispenser.CurrentRawDoughIngredients));
		Assert.Equal(500f, dispenser.CurrentRawDoughIngredients.Values.Sum(), 1);
		Assert.Null(Player.Me.ActiveMovable);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AfterTheTutorialsIntroTheFirstUseOfTheDeepFryerOffersItsHintWhichTheTutorialKeyShows()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter(tutorial: true);
		Assert.All(Game.Configurations.Baking.Tutorial.TutorialDataCollectionRead, tutorial =>
		{
			Assert.True(tutorial.IsIncluded);
			Assert.NotEqual(tutorial.DescriptionLocalizationKey, Localization.Get(tutorial.DescriptionLocalizationKey));
		});
		UIBakingTutorials tutorials = BakingUI.Me.BakingTutorials;
		BakingDeepFryerBasket basket = BakingKitchen.DeepFryer(At(1.2f));
		EngineLoop.Step(10);

		// The intro: a click, the slide show's two slides, a click.
		PlayerInput.Click();
		var slides = tutorials.GetComponentInChildren<GUISlideShow>(true);
		Assert.True(EngineLoop.StepUntil(() => slides.gameObject.activeSelf, 300));
		var next = PizzaWorld.Get<TextButton>(slides, "nextButton");
		next.onClick.Invoke();
		EngineLoop.Step(5);
		next.onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => !slides.gameObject.activeSelf, 300));
		EngineLoop.Step(60);
		PlayerInput.Click();
		Assert.True(EngineLoop.StepUntil(() => baking.Data.BakingTutorialData.InitialTutorialShown, 60));
		Assert.False(GameManager.Paused);

		// A click on the fryer's basket offers the fryer's hint; the tutorial key (B) shows it and pauses.
		PlayerInput.ClickOn(basket);
		Assert.True(EngineLoop.StepUntil(() => tutorials.TutorialView.CurrentViewState == UIBakingTutorialNormalView.ViewState.ShowingAvailable, 60));
		var message = PizzaWorld.Get<TMPro.TMP_Text>(tutorials.TutorialView, "messageLabel");
		Assert.Equal("Tip available\nThe deep fryer", message.text);
		Input.SetKey(KeyCode.B, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.B, false);
		Assert.True(EngineLoop.StepUntil(() => tutorials.TutorialView.CurrentViewState == UIBakingTutorialNormalView.ViewState.ShowingTutorial, 60));
		Assert.StartsWith("Fill the fryer with oil", message.text);
		Assert.True(GameManager.Paused);
		Assert.True(baking.Data.BakingTutorialData.IsTutorialCompleted("deep_fryer"));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheThermometerTakenInHandAndPutIntoABakedCookieInItsTrayShowsItBakedToThePoint()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		// The tray stands on the counter.
		var tray = (DummyBakingForm)Put(Game.KitchenServices.ObjectsFactory.CreateDummy(2102, Vector3.zero, Quaternion.identity), 0f);
		tray.transform.position += new Vector3(0f, 0.02f, 0f);
		MovableTool thermometer = Put(BakingKitchen.CakeThermometer(Vector3.zero), 0.6f);
		var shortcrust = new Dictionary<int, float> { { 2002, 250f }, { 2004, 150f }, { 2001, 100f } };
		RawDough dough = BakingProductStats.GetBakingProductStats(shortcrust).KneadDough(BakingKitchen.Counter(At(-0.6f)));
		dough.transform.position = At(-0.6f);
		EngineLoop.Step(30);

		// The dough makes a cookie in the tray, which is baked to the point.
		Take(dough);
		PlayerInput.ClickOn(tray);
		Cake cookie = tray.DoughSlots.Select(slot => slot.CurrentCake).Single(cake => cake != null);
		cookie.ModifyBakePoints(180f, cookie.BakingParameters.PreferredSecondsTime);
		PutDown();

		// With the thermometer the player clicks the tray where the cookie sits in it, at the foot of the cookie's side
		// that faces them: it goes into the cookie and its pointer turns to half its dial, as for a cookie baked to the point.
		Take(thermometer);
		Vector3 toPlayer = Camera.main.transform.position - cookie.transform.position;
		Vector3 side = Mathf.Abs(toPlayer.x) > Mathf.Abs(toPlayer.z) ? new Vector3(Mathf.Sign(toPlayer.x), 0f, 0f) : new Vector3(0f, 0f, Mathf.Sign(toPlayer.z));
		PlayerInput.AimAt(cookie.transform.position + side * 0.03f - new Vector3(0f, 0.0025f, 0f));
		PlayerInput.Click();
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !thermometer.IsMoving, 300));
		EngineLoop.Step(240);
		Assert.True(cookie.StackingComponent.StackBlockedByItem);
		Assert.Equal(180f, thermometer.transform.Find("Pointer").localEulerAngles.z, 1);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void EachDryIngredientIsPouredIntoABowlAndFlourSugarEggWhiteAndMilkPouredIntoOneAreKneadedIntoASpongeBatter()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		KneadingMachineStand machine = BakingKitchen.KneadingMachine();
		machine.transform.position = At(1.2f);
		KneadingMachineContainer bowl = Put(BakingKitchen.Bowl(), 0f);
		KneadingMachineContainer other = Put(BakingKitchen.Bowl(), 0.6f);
		var hook = Put(Game.KitchenServices.ObjectsFactory.CreateDummy(2401, Vector3.zero, Quaternion.identity), -0.6f);
		bool batter = false;
		baking.KneadingMachineEvents.KneadingMachineBatterMade += stand => batter = true;
		EngineLoop.Step(30);

		// Each bag is tipped over a bowl until the bowl holds what the player wanted of it.
		void Pour(int id, KneadingMachineContainer into, float milliliters)
		{
			Product bag = LanleTix.TemporalSingleton<ProductsManager>.Me.CreateProduct(id, BakingKitchen.Counter(At(free -= 0.6f)), false);
			bag.transform.position = At(free);
			EngineLoop.Step(10);
			Take(bag);
			int full = ((InfiniteProduct)bag).Quantity;
			PlayerInput.ClickOn(into);
			Assert.True(EngineLoop.StepUntil(() => ((InfiniteProduct)bag).Quantity <= full - milliliters, 600));
			Leave();
			PutDown();
			EngineLoop.Step(60);
			Assert.Contains(into.GetConainerContentsBakingStats(), stats => stats.ProductID == id);
		}
		foreach (int id in new[] { 2004, 2006, 2007, 2008, 2009 })
		{
			Pour(id, other, 5f);
		}
		foreach (var ingredient in new Dictionary<int, float> { { 2002, 60f }, { 2003, 30f }, { 2000, 30f }, { 2005, 30f } })
		{
			Pour(ingredient.Key, bowl, ingredient.Value);
		}

		// The hook goes on the machine, then the bowl, and the switch is turned.
		Take(hook);
		PutDown(machine.GetComponentsInChildren<SpawnPoint>()[1]);
		Take(bowl);
		PutDown(machine.MainSpawnPoint);
		PlayerInput.ClickOn(machine.GetComponentInChildren<Switch>());
		Assert.True(EngineLoop.StepUntil(() => batter, 300));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void SpongeBatterPouredFromTheBowlIntoTheRoundFormBakesInTheOven()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		BakingOvenController oven = BakingKitchen.Oven();
		oven.transform.position = At(2.4f);
		SpawnPoint shelf = BakingKitchen.Counter(At(2.4f));
		var round = Put((ContainerBakingForm)Game.KitchenServices.ObjectsFactory.CreateContainer(2100, Vector3.zero, Vector3.one, Quaternion.identity), 0f);
		// A bowl of sponge batter as the kneading machine leaves it.
		KneadingMachineContainer bowl = Put(BakingKitchen.Bowl(), -1.2f);
		var sponge = new Dictionary<int, float> { { 2002, 400f }, { 2003, 200f }, { 2000, 200f }, { 2005, 200f } };
		ProductPartStats batter = sponge.Select(ingredient =>
		{
			ProductGroup product = Game.Configurations.Common.Products.AllProducts.First(group => group.id == ingredient.Key);
			return product.stats.CloneToPartStats(product.id, product.type, ingredient.Value);
		}).ToList().CreateFluid(true);
		bowl.AddFluidToContainer(batter, batter.quantity, batter.temperature);
		EngineLoop.Step(30);

		// The bowl is held over the form and tipped until it is empty.
		Take(bowl);
		PlayerInput.ClickOn(round);
		Input.SetKey(KeyCode.Keypad8, true);
		Assert.True(EngineLoop.StepUntil(() => bowl.FluidsQuantity == 0f && round.DoughSlot.CurrentCake != null, 600));
		Input.SetKey(KeyCode.Keypad8, false);
		Leave();
		PutDown();
		Cake cake = round.DoughSlot.CurrentCake;
		Assert.Equal(new List<int> { 1 }, cake.GetCakeDoughLayersIDs());
		Assert.Equal(1000f, cake.MillilitersVolume, 1);

		// The form goes into the hot oven and the sponge bakes.
		Take(round);
		PutDown(shelf);
		oven.TemperatureInteractable.SwitchComponent.ChangeMode(true);
		oven.TimerInteractable.ResetCounting(3600f);
		EngineLoop.FrameTime = 1f;
		Assert.True(EngineLoop.StepUntil(() => cake.BakePoints > 0f, 3600));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheRoundFormWithASpongeInItIsTakenInHandAndEmptiedIntoTheBin()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		TrashSpawnPoint bin = PizzaKitchen.Bin(At(1.2f));
		var round = Put((ContainerBakingForm)Game.KitchenServices.ObjectsFactory.CreateContainer(2100, Vector3.zero, Vector3.one, Quaternion.identity), 0f);
		round.DoughSlot.AddIngredients(new Dictionary<int, float> { { 2002, 400f }, { 2003, 200f }, { 2000, 200f }, { 2005, 200f } });
		EngineLoop.Step(30);

		Take(round);
		PlayerInput.ClickOn(bin);
		Assert.True(EngineLoop.StepUntil(() => round.DoughSlot.CurrentCake == null, 120));
		Assert.Same(round, Player.Me.ActiveMovable);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheCookieTrayWithACookieIsTakenByAClickPutIntoTheOvenAndTheCookieBakes()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		BakingOvenController oven = BakingKitchen.Oven();
		oven.transform.position = At(2.4f);
		SpawnPoint shelf = BakingKitchen.Counter(At(2.4f));
		var tray = (DummyBakingForm)Put(Game.KitchenServices.ObjectsFactory.CreateDummy(2102, Vector3.zero, Quaternion.identity), 0f);
		tray.transform.position += new Vector3(0f, 0.02f, 0f);
		var shortcrust = new Dictionary<int, float> { { 2002, 250f }, { 2004, 150f }, { 2001, 100f } };
		RawDough dough = BakingProductStats.GetBakingProductStats(shortcrust).KneadDough(BakingKitchen.Counter(At(-0.6f)));
		dough.transform.position = At(-0.6f);
		EngineLoop.Step(30);
		Take(dough);
		PlayerInput.ClickOn(tray);
		Cake cookie = tray.DoughSlots.Select(slot => slot.CurrentCake).Single(cake => cake != null);
		PutDown();

		Take(tray);
		PutDown(shelf);
		oven.TemperatureInteractable.SwitchComponent.ChangeMode(true);
		oven.TimerInteractable.ResetCounting(3600f);
		EngineLoop.FrameTime = 1f;
		Assert.True(EngineLoop.StepUntil(() => cookie.BakePoints > 0f, 3600));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheTrayOfTwoCookiesIsTakenByAClickAndABakedCookieTakenOffItWithTheSpecialActionIsSoldAtTheCheckout()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		Component checkout = BakingKitchen.Checkout();
		checkout.transform.position = At(1.2f);
		float pastryCash = 0f;
		WI.PlayerStats.Me.OnCashChanged += (delta, type) => pastryCash += type == WI.PlayerStats.CashType.PASTRY ? delta : 0f;

		// The dough makes two cookies on the tray, which are baked to the point.
		DummyBakingForm tray = TwoCookiesOnATray(out _);
		List<Cake> cookies = tray.DoughSlots.Select(slot => slot.CurrentCake).Where(cake => cake != null).ToList();
		Assert.Equal(2, cookies.Count);
		cookies.ForEach(cookie => cookie.ModifyBakePoints(180f, cookie.BakingParameters.PreferredSecondsTime));

		// A click on the tray of two cookies takes it.
		Take(tray);
		PutDown();

		// The special action with a cookie in view takes it off the tray, and it is put on the checkout.
		SpawnPoint[] places = checkout.GetComponentsInChildren<SpawnPoint>();
		for (int i = 0; i < 2; i++)
		{
			PlayerInput.AimAt(cookies[i]);
			Input.SetKey(KeyCode.F, true);
			EngineLoop.Step();
			Input.SetKey(KeyCode.F, false);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)cookies[i] && !cookies[i].IsMoving, 300));
			PutDown(places[i]);
		}
		Assert.All(tray.DoughSlots, slot => Assert.Null(slot.CurrentCake));

		// A client buys them at the day's end.
		UnityEngine.Random.InitState(8);
		BakingKitchen.EndDay();

		Assert.True(cookies[0] == null && cookies[1] == null);
		Assert.True(pastryCash > 0f);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ASpongeFilledAndCoveredByThePlayerIsQuickSavedAndComesBackOnLoadWithItsDecorations()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		Cake sponge = Put(BakingKitchen.BakedSponge(), 0f);
		var fillingSyringe = Put(Tool(2404), -0.6f);
		Product jam = LanleTix.TemporalSingleton<ProductsManager>.Me.CreateProduct(2010, BakingKitchen.Counter(At(-1.2f)), false);
		var spatula = Put(Tool(2402), 0.6f);
		CakeCoveringDispenser icing = BakingKitchen.CoveringDispenser("chocolate_icing", At(1.2f));
		EngineLoop.Step(30);
		Take(fillingSyringe);
		Use(jam);
		Use(sponge);
		PutDown();
		Take(spatula);
		Use(icing);
		PlayerInput.ClickOn(sponge.DecorationComponent.TopCovering);
		Assert.True(EngineLoop.StepUntil(() => sponge.DecorationComponent.TopCovering.CoveringApplied, 120));
		EngineLoop.Step(60);
		PutDown();

		Career4PhoneOrdersToolsTests.QuickSaveAndLoad();

		Cake cake = Assert.Single(UnityEngine.Object.FindObjectsOfType<Cake>());
		Assert.Equal(2010, cake.FillingProductID);
		Assert.Equal(new[] { "chocolate_icing" }, cake.DecorationComponent.GetCoveringsNames());
		// Nothing but the analytics manager's report that the kitchen's GUI went before the menu it lets go of.
		Assert.All(errors.All, error => Assert.StartsWith("GUIMenuSelection singleton is null", error));
	}

	[Fact]
	public void ABakeryWithARawDoughASpongeInItsFormAndTwoCookiesOnTheTrayIsQuickSavedAndLoadsBackInPlay()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		var round = Put((ContainerBakingForm)Game.KitchenServices.ObjectsFactory.CreateContainer(2100, Vector3.zero, Vector3.one, Quaternion.identity), 0.6f);
		round.DoughSlot.AddIngredients(new Dictionary<int, float> { { 2002, 400f }, { 2003, 200f }, { 2000, 200f }, { 2005, 200f } });

		// Two cookies of the dough go on the tray; the rest of the dough is put down.
		DummyBakingForm tray = TwoCookiesOnATray(out RawDough dough);
		Assert.Equal(2, tray.DoughSlots.Count(slot => slot.CurrentCake != null));
		Vector3 doughPlace = dough.transform.position;

		Career4PhoneOrdersToolsTests.QuickSaveAndLoad();

		Assert.Equal(doughPlace, Assert.Single(UnityEngine.Object.FindObjectsOfType<RawDough>()).transform.position);
		round = UnityEngine.Object.FindObjectOfType<ContainerBakingForm>();
		Assert.True(round.DoughSlot.CurrentCake.transform.IsChildOf(round.transform));
		tray = UnityEngine.Object.FindObjectOfType<DummyBakingForm>();
		Assert.Equal(2, tray.DoughSlots.Count(slot => slot.CurrentCake != null && slot.CurrentCake.transform.IsChildOf(tray.transform)));
		// Play goes on: the form is taken by a click.
		Take(round);
		// Nothing but the analytics manager's report that the kitchen's GUI went before the menu it lets go of.
		Assert.All(errors.All, error => Assert.StartsWith("GUIMenuSelection singleton is null", error));
	}

	private float free = -2.4f;

	[Fact]
	public void ThePastrySyringeSteeredPastTheEdgeOfACookieHidesItsSightWhereItLastPointedOnTheCookie()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		DummyBakingForm tray = TwoCookiesOnATray(out _);
		Cake cookie = tray.DoughSlots.Select(slot => slot.CurrentCake).First(cake => cake != null);
		cookie.ModifyBakePoints(180f, cookie.BakingParameters.PreferredSecondsTime);
		var pastrySyringe = (Baking.Cream.PastrySyringeTool)Put(Tool(2405), 1.2f);
		EngineLoop.Step(30);
		PlayerInput.AimAt(cookie);
		Input.SetKey(KeyCode.F, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.F, false);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)cookie && !cookie.IsMoving, 300));
		PutDown();

		// The syringe over the cookie is steered sideways, past the cookie's edge.
		Take(pastrySyringe);
		PlayerInput.ClickOn(cookie);
		EngineLoop.Step(60);
		Input.SetAxis("Mouse X", 1f);
		EngineLoop.Step(120);
		Input.SetAxis("Mouse X", 0f);
		EngineLoop.Step(2);
		Assert.False(pastrySyringe.SightController.GetComponent<Projector>().enabled);
		Assert.True(Vector3.Distance(pastrySyringe.SightController.transform.position, cookie.transform.position) < 0.1f);
		Assert.Empty(errors.All);
	}

	/// <summary>
	/// A cookie tray and a shortcrust dough on the counter: the player lays two cookies of the dough on the tray
	/// and puts the rest of the dough down.
	/// </summary>
	private DummyBakingForm TwoCookiesOnATray(out RawDough dough)
	{
		var tray = (DummyBakingForm)Put(Game.KitchenServices.ObjectsFactory.CreateDummy(2102, Vector3.zero, Quaternion.identity), 0f);
		tray.transform.position += new Vector3(0f, 0.02f, 0f);
		var shortcrust = new Dictionary<int, float> { { 2002, 500f }, { 2004, 300f }, { 2001, 200f } };
		dough = BakingProductStats.GetBakingProductStats(shortcrust).KneadDough(BakingKitchen.Counter(At(-0.6f)));
		dough.transform.position = At(-0.6f);
		EngineLoop.Step(30);
		Take(dough);
		PlayerInput.ClickOn(tray);
		PlayerInput.Click();
		PutDown();
		return tray;
	}

	private static Vector3 At(float x)
	{
		return new Vector3(x, 0.9f, 2f);
	}

	private static Component Tool(int id)
	{
		return Game.KitchenServices.ObjectsFactory.CreateTool(id, Vector3.zero, Quaternion.identity, Vector3.one);
	}

	/// <summary>
	/// Puts a movable on a new place of the counter, as the kitchen holds it.
	/// </summary>
	private static T Put<T>(T movable, float x) where T : Component
	{
		BakingKitchen.Counter(At(x)).RegisterMovable((IMovable)movable);
		movable.transform.position = At(x);
		return movable;
	}

	private static void Take(Component movable)
	{
		PlayerInput.ClickOn(movable);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)movable && !((IMovable)movable).IsMoving, 300));
	}

	/// <summary>
	/// Clicks what is in hand on the target and waits for its context to end, if it has one.
	/// </summary>
	private static void Use(Component target)
	{
		PlayerInput.ClickOn(target);
		EngineLoop.Step(10);
		EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 600);
		EngineLoop.Step(10);
	}

	private static void Leave()
	{
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 600));
	}

	/// <summary>
	/// Puts what is in hand down on a free place of the counter.
	/// </summary>
	private void PutDown()
	{
		PutDown(BakingKitchen.Counter(At(free -= 0.6f)));
	}

	private static void PutDown(SpawnPoint place)
	{
		IMovable held = Player.Me.ActiveMovable;
		PlayerInput.ClickOn(place);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !held.IsMoving, 300));
	}
}
