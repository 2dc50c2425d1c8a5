using System;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Baking;
using Baking.GameplayFlow;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingJobByHandTests : IDisposable
{
	public void Dispose()
	{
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

	private float free = -2.4f;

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
