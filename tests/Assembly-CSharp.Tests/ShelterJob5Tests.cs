/*
 * Drives the shelter kitchen end to end through the engine loop. Each test starts a shelter,
 * places the hot plate, counters and pots it needs, plays the player's clicks, and steps the
 * engine with EngineLoop.StepUntil until the expected state appears or the frame budget runs out.
 * A cooked pot is scored by the checkout service, and that score feeds a dish summary. The
 * summary's profit then reaches PlayerStats cash, either by applying the summary directly or by
 * ending the day. Every test captures logged errors and ends by requiring there were none, and
 * Dispose resets the gaming platform manager after each test.
 */
using System.Collections.Generic;
using System.Linq;
using Shelter;
using Shelter.Farm;
using UnityEngine;
using LanleTix;
using WI;
using Xunit;

/// <summary>
/// The shared xUnit collection runs these tests one at a time with the other Engine classes,
/// because they all use the same engine singletons such as Player.Me and PlayerStats.Me.
/// </summary>
[Collection("Engine")]
public class ShelterJob5Tests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void PotatoesBoiledInAPotOnTheHotPlateAreServedAsBoiledPotatoesWithTheirRadiationAndTheFactionsMood()
	{
		// LoggedErrors gathers the errors logged while the test runs, and the last assertion
		// requires that list to be empty.
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		HeaterSpawnPoint hotPlate = ShelterKitchen.HotPlate(new Vector3(0f, 0f, -2f));
		Container pot = Game.KitchenServices.ObjectsFactory.CreateContainer(4600, new Vector3(1f, 0f, -2f), Vector3.one, Quaternion.identity);
		Product potatoes = TemporalSingleton<ProductsManager>.Me.CreateProduct(4001, new Vector3(-1f, 0f, -2f), Vector3.one);
		EngineLoop.Step(2);

		// The player takes a potato and puts it in the pot, takes the pot to the hot plate and turns it on.
		potatoes.OnLeftClick();
		// Clicking the whole product puts a single ProductPart in the player's hand. The wait also
		// requires that part to stop moving, since it travels to the hand over several frames, and
		// 300 is the number of frames StepUntil may run before it reports failure.
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is ProductPart held && !held.IsMoving, 300));
		var potato = (ProductPart)Player.Me.ActiveMovable;
		// With a part in hand, a click on the pot drops the part into it and leaves the hand
		// empty.
		pot.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => pot.Parts.Contains(potato) && Player.Me.ActiveMovable == null, 300));
		// With the hand now empty, the same click on the pot picks up the pot itself.
		pot.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)pot, 300));
		hotPlate.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => hotPlate.spawn == (IMovable)pot, 300));
		// The potato went with the pot.
		Assert.Same(potato, Assert.Single(pot.Parts));
		// Staying within 0.1 units of the pot's position shows that the part moved along with the
		// pot rather than being left where it was dropped.
		Assert.InRange(Vector3.Distance(potato.transform.position, pot.transform.position), 0f, 0.1f);
		hotPlate.sw.OnLeftClick();
		// Heating gets up to 3000 frames, far more than the moves, because the potato's average
		// boiling goodness must climb all the way to 100.
		Assert.True(EngineLoop.StepUntil(() => potato.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalBoiling) >= 100f, 3000));
		hotPlate.sw.OnLeftClick();

		// The score is computed from the pot's contents. The recipe id and the used products show
		// that the single part of product 4001 matched recipe 4501.
		ShelterCheckoutDishScore score = shelter.CheckoutService.CalculateDishScore(pot);
		Assert.Equal(4501, score.Recipe.ID);
		// Four stars for the quality (the potatoes, boiled hot, are served hot) and one for the recipe's own radiation.
		Assert.True(score.IsRecipeRadiationCorrect);
		Assert.Equal(5, score.Stars);
		Assert.Equal(new[] { 4001 }, score.UsedProducts);

		ShelterFaction faction = shelter.FactionsService.CurrentFaction;
		// A Good mood at the time the summary is computed is what produces the flat
		// FactionMoodProfitBonus of 10 checked below.
		faction.CurrentMood = FactionMood.Good;
		float cash = PlayerStats.Me.Cash;
		CheckoutDishSummary summary = shelter.CheckoutService.CalculateDishSummary(pot, new ShelterCheckoutChoices(faction), score);
		// Applying this one summary must add exactly its TotalProfit to the cash read before,
		// which the equality below checks.
		shelter.CheckoutService.ApplyCheckoutDishesEffects(new List<CheckoutDishSummary> { summary });
		Assert.Equal(10f, summary.FactionMoodProfitBonus);
		Assert.True(summary.TotalProfit > summary.FactionMoodProfitBonus);
		Assert.Equal(cash + summary.TotalProfit, PlayerStats.Me.Cash);
		// The faction's radiation of 8 is pulled towards the dish's.
		Assert.InRange(shelter.CheckoutService.GetPredictedFactionRadiation(faction, score), score.Radiation, 7);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ARatStewBoiledInThePotIsTakenOffTheHotPlateAndCarriedToTheCounterWhereTheDaysEndTradesIt()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		// On the kitchen's worktops.
		HeaterSpawnPoint hotPlate = ShelterKitchen.HotPlate(new Vector3(0f, 0.8f, -2f));
		ShelterCheckoutSpawnPoint counter = ShelterKitchen.Counter(new Vector3(3f, 0.8f, -2f));
		Container pot = Game.KitchenServices.ObjectsFactory.CreateContainer(4600, new Vector3(1f, 0.8f, -4f), Vector3.one, Quaternion.identity);
		// Puts one part of each listed product into the pot, here 4004 and 4002.
		ShelterKitchen.PutInPot(pot, 4004, 4002);

		ShelterKitchen.Boil(pot, hotPlate);
		ShelterKitchen.CarryPot(pot, counter);
		Assert.True(EngineLoop.StepUntil(() => counter.CurrentlySlottedDish != null, 300));
		Assert.Equal(4502, counter.CurrentlySlottedDish.Score.Recipe.ID);
		// No special order was chosen, so the dish stands as a plain trade.
		Assert.Null(counter.CurrentlySlottedDish.CheckoutChoices.SpecialOrder);
		float cash = PlayerStats.Me.Cash;

		// Ending the day trades the dish on the counter, so cash rises and the counter is left
		// empty.
		ShelterKitchen.EndDayAtTheClock(shelter);
		Assert.True(PlayerStats.Me.Cash > cash);
		Assert.Null(counter.CurrentlySlottedDish);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void EachShippedRecipeCookedByThePlayerIsTakenForItselfAndPaysItsOwnProfitAtTheDaysEnd()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		// The second faction's hunts reward the player with the armadillo stew and the vulture soup.
		foreach (Configuration.RecipesRewardNode reward in shelter.FactionsService.GetFaction(2).SortedQuests.SelectMany(quest => quest.Rewards).OfType<Configuration.RecipesRewardNode>())
		{
			// Applying each recipe reward from the second faction's quests makes the extra recipes
			// known, so the last two pots can score as 4503 and 4504.
			reward.Apply();
		}
		HeaterSpawnPoint hotPlate = ShelterKitchen.HotPlate(new Vector3(0f, 0.8f, -2f));
		// Boiled potatoes, rat stew with carrots, armadillo stew and vulture soup, each of one part of its products.
		int[][] dishes = { new[] { 4001 }, new[] { 4004, 4002 }, new[] { 4005, 4002 }, new[] { 4006, 4001 } };
		var counters = new List<ShelterCheckoutSpawnPoint>();
		for (int i = 0; i < dishes.Length; i++)
		{
			// Counters are spaced 2 units apart and pots 4 apart along z, so no two objects share
			// a spot. For example, i = 2 puts the counter at z = -6 and the pot at z = -12.
			ShelterCheckoutSpawnPoint counter = ShelterKitchen.Counter(new Vector3(3f, 0.8f, -2f - 2f * i));
			Container pot = Game.KitchenServices.ObjectsFactory.CreateContainer(4600, new Vector3(1f, 0.8f, -4f - 4f * i), Vector3.one, Quaternion.identity);
			ShelterKitchen.PutInPot(pot, dishes[i]);
			ShelterKitchen.Boil(pot, hotPlate);
			ShelterKitchen.CarryPot(pot, counter);
			Assert.True(EngineLoop.StepUntil(() => counter.CurrentlySlottedDish != null, 300));
			counters.Add(counter);
		}

		// The ids come back in the order of the dishes array, so each pot scored as its own recipe
		// and not as another dish's.
		Assert.Equal(new[] { 4501, 4502, 4503, 4504 }, counters.Select(counter => counter.CurrentlySlottedDish.Score.Recipe.ID));
		// What the day's end pays for the dishes: each its own recipe's profit, with the pot and the stars' tip.
		List<CheckoutDishSummary> summaries = shelter.CheckoutService.CalculateSlottedDishSummaries().ToList();
		// BaseRecipeProfit is never below the recipe's configured Profit; the pot and the star tip
		// can only add to it.
		Assert.All(summaries, summary => Assert.True(summary.BaseRecipeProfit >= summary.Recipe.Profit));
		float cash = PlayerStats.Me.Cash;
		ShelterKitchen.EndDayAtTheClock(shelter);
		// The summaries computed before the day ends must match what the day's end pays out,
		// summed over all four counters.
		Assert.Equal(cash + summaries.Sum(summary => summary.TotalProfit), PlayerStats.Me.Cash);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void EachShelterRecipeServedAtTheSandboxCounterOpensItsReviewAndIsTakenAway()
	{
		using var errors = new LoggedErrors();
		// In the sandbox the counter does not wait for the day's end; each served dish opens the
		// SandboxDishReview instead.
		ShelterService shelter = ShelterKitchen.Start(sandbox: true);
		ShelterCheckoutSpawnPoint counter = ShelterKitchen.Counter(new Vector3(3f, 0.8f, -2f));
		HeaterSpawnPoint hotPlate = ShelterKitchen.HotPlate(new Vector3(0f, 0.8f, -2f));
		Shelter.GUI.SandboxDishReview review = Shelter.GUI.GUIShelter.Me.SandboxDishReview;
		var served = new List<int>();
		int[][] dishes = { new[] { 4001 }, new[] { 4004, 4002 }, new[] { 4005, 4002 } };
		for (int i = 0; i < dishes.Length; i++)
		{
			Container pot = Game.KitchenServices.ObjectsFactory.CreateContainer(4600, new Vector3(1f, 0.8f, -4f - 4f * i), Vector3.one, Quaternion.identity);
			ShelterKitchen.PutInPot(pot, dishes[i]);
			ShelterKitchen.Boil(pot, hotPlate);
			// The recipe id is read before the pot is carried, while the pot still exists, because
			// the pot is removed once its review closes.
			served.Add(shelter.CheckoutService.CalculateDishScore(pot).Recipe.ID);
			ShelterKitchen.CarryPot(pot, counter);
			Assert.True(EngineLoop.StepUntil(() => review.IsActive, 300));
			// Pressing the review's close button, as a player would, is what lets the counter take
			// the pot away.
			review.transform.Find("closeButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			// Unity's overloaded == makes a destroyed object compare equal to null, so this waits
			// until the pot has been removed.
			Assert.True(EngineLoop.StepUntil(() => pot == null, 300));
		}

		Assert.Equal(new[] { 4501, 4502, 4503 }, served);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheBoosterTakenFromItsShelfIsPouredOnAPlantedSeedlingByTheClickOnItsPot()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		// Puts exactly one C60 booster in the farm's stock, which the later count of 0 shows being
		// used up when it is taken.
		shelter.Farm.AddBooster(Booster.Types.C60, 1);
		PlantPot pot = Object.FindObjectOfType<PlantPot>();
		ShelterKitchen.PlantSeedling(pot);
		Assert.Equal(PlantPot.PlantPotStates.Planted, pot.CurrentState);

		// Clicking the shelf spot hands a Booster to the player and lowers the stock from 1 to 0.
		Object.FindObjectOfType<BoosterSpawnSpot>().OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is Booster, 300));
		Assert.Equal(0, shelter.Farm.GetBoosterCount(Booster.Types.C60));
		// The left button is held down for a frame before the click on the pot and released after
		// it, so the click lands during a held press.
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		pot.OnLeftClick();
		Input.SetMouseButton(0, false);

		Assert.True(EngineLoop.StepUntil(() => pot.PlantPotBoosters.CookingViaBooster, 600));
		Assert.Equal(new[] { Booster.Types.C60 }, pot.PlantPotBoosters.ActiveBoosters);
		Assert.Equal(2, ((Booster)Player.Me.ActiveMovable).FakeQuantity);
		// The test then waits until ContextStrategyController reports no current context mode, so
		// no mode is left running into the next test.
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 600));
		Assert.Empty(errors.All);
	}
}
