/*
 * Drives the pizza mode's quests, perks, day phases and prestige through PizzaWorld.Start, then
 * asserts what each step leaves behind. AddPerk builds perks on an inactive object.
 * SkillSystemWith wakes them only after the skill system's lists are set, so Unity runs their
 * Awake with those fields already filled. Each test collects logged errors, and most end by
 * asserting none were logged. Dispose resets the gaming platform manager after every test.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pizza;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PizzaProgressTests : System.IDisposable
{
	public void Dispose()
	{
		BC.GamingPlatforms.GamingPlatformManager.Reset();
	}

	private static PizzaBase BakedPizza(float heat)
	{
		// Both pizzas in these tests use the same dough and second argument and differ only in
		// heat: the quest test treats 100 as good and 40 as poor.
		return PizzaWorld.Pizza(PizzaWorld.NapoliDough(), 2, heat);
	}

	private static T AddPerk<T>(GameObject holder, int id, int usesPerDay) where T : BasicPerk
	{
		T perk = holder.AddComponent<T>();
		perk.ID = id;
		// Only perks limited per day get a maxUsesPerDay value; for other perks usesPerDay is
		// ignored, as in the chef perk test, which passes 0.
		if (perk is MultiplePerDayPerk)
		{
			PizzaWorld.Set(perk, "maxUsesPerDay", usesPerDay);
		}
		// The unlock is forced so the perk counts as owned without the skill tree; the chef test
		// later turns it off again to compare scores.
		perk.ForceSetUnlock(true);
		return perk;
	}

	/// <summary>
	/// The pizza skill system as the kitchen holds it: the perks sit beside it and are known to it
	/// when it wakes.
	/// </summary>
	private static PizzaSkillSystem SkillSystemWith(params BasicPerk[] perks)
	{
		// Only the first perk's holder gets the skill system and is activated, so all perks passed
		// should share it; a call with no perks throws at perks[0].
		GameObject holder = perks[0].gameObject;
		PizzaSkillSystem skills = holder.AddComponent<PizzaSkillSystem>();
		PizzaWorld.Set(skills, "perks", perks.ToList());
		PizzaWorld.Set(skills, "skills", new List<BasicSkill>());
		// The collection is created from the field's declared type through reflection, so the test
		// never names that type; it starts empty.
		var perkData = (IList)System.Activator.CreateInstance(typeof(PizzaSkillSystem).GetField("perkDataCollection", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType);
		PizzaWorld.Set(skills, "perkDataCollection", perkData);
		// Activating last lets Awake on the skill system and on the perks run with the lists
		// already in place.
		holder.SetActive(true);
		return skills;
	}

	private static GameObject InactiveHolder()
	{
		var holder = new GameObject("Perks");
		// Components added while the object is inactive get their Awake only when SkillSystemWith
		// activates it, after their fields are set.
		holder.SetActive(false);
		return holder;
	}

	[Fact]
	public void AnOrderQuestCountsGoodPizzasRestartsOnAPoorOneAndPaysItsPrestigeWhenDone()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start();
		var completed = new List<int>();
		service.QuestsManager.QuestCompleted += quest => completed.Add(quest.Id);
		var order = new PizzaOrder(1001, 0, PizzaSize.Medium, PizzaWorld.Napoli, -1, new List<int>(), 30f, 6);
		PizzaBase good = BakedPizza(100f);
		PizzaBase raw = BakedPizza(40f);

		// The first good pizza completes base quest 1001, which makes quality quest 1010 active.
		service.OrdersSummaryManager.CollectOrderSummary(good, order);
		Assert.Equal(new[] { 1001 }, completed);
		Assert.Equal(1010, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Id);

		service.OrdersSummaryManager.CollectOrderSummary(good, order);
		// The poor pizza restarts the quality count, so the two good pizzas before it do not
		// finish 1010.
		service.OrdersSummaryManager.CollectOrderSummary(raw, order);
		service.OrdersSummaryManager.CollectOrderSummary(good, order);
		Assert.Equal(new[] { 1001 }, completed);

		// Two good pizzas after the poor one are enough to complete 1010.
		service.OrdersSummaryManager.CollectOrderSummary(good, order);

		Assert.Equal(new[] { 1001, 1010 }, completed);
		// 70 prestige: the reroll test shows 30 after the base quest alone, so 1010 pays the other
		// 40.
		Assert.Equal(70, service.PlayerStats.Prestige);
		Assert.Equal(2, service.QuestsManager.QuestsCompletedDailyCounter);
		Assert.Equal(1012, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Id);
		// Every collected summary is kept, the poor one included: five calls give five entries.
		Assert.Equal(5, service.OrdersSummaryManager.GetHistory().Count);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AfterTheBaseQuestsEachCategoryOffersItsTierThenItsChallengeAndTiersRiseWithCompletions()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start();
		var tiers = new List<int>();
		service.QuestsManager.QuestCategoryTierChanged += (category, tier) => tiers.Add(tier);

		// Until the base quest is done, no category quest is active.
		Assert.Null(service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality));
		service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Base).Complete();
		Assert.Equal(1010, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Id);
		Assert.Equal(1011, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quantity).Id);

		service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Complete();
		Assert.Equal(1012, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Id);
		// Finishing 1010 moves Quality on to 1012 without a tier change; only the next completion
		// raises the tier.
		Assert.Empty(tiers);
		Assert.False(service.QuestsManager.IsCategoryCompleted(PizzaQuestCategory.Quality));

		service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Complete();
		Assert.Equal(new[] { 1 }, tiers);
		Assert.Equal(1013, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Id);
		// Progress in the new tier starts at 0. Quality and Base count as completed, but the other
		// categories keep the whole set from being completed.
		Assert.Equal(0, service.QuestsManager.GetQuestCategoryProgressInTier(PizzaQuestCategory.Quality));
		Assert.True(service.QuestsManager.IsCategoryCompleted(PizzaQuestCategory.Quality));
		Assert.True(service.QuestsManager.IsCategoryCompleted(PizzaQuestCategory.Base));
		Assert.False(service.QuestsManager.IsAllCategoriesCompleted());
	}

	[Fact]
	public void TheRerollQuestPerkSwapsTheQuestWithoutCompletingItOncePerDay()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start();
		// The perk allows one use a day. The base quest must be completed before Speed has a quest
		// to reroll.
		SkillSystemWith(AddPerk<RerollQuestPizzaPerk>(InactiveHolder(), 31, 1));
		service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Base).Complete();
		int first = service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Speed).Id;
		var rerolled = new List<int>();
		service.QuestsManager.QuestRerolled += quest => rerolled.Add(quest.Id);

		service.QuestsManager.RerollQuest(PizzaQuestCategory.Speed);
		int second = service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Speed).Id;
		// The second reroll on the same day finds no use left and changes nothing: the event fired
		// once and the second quest stays active.
		service.QuestsManager.RerollQuest(PizzaQuestCategory.Speed);

		Assert.NotEqual(first, second);
		Assert.Equal(new[] { second }, rerolled);
		Assert.Equal(second, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Speed).Id);
		// A reroll is neither a completion nor a payout: prestige and the daily counter hold only
		// what the base quest gave.
		Assert.Equal(0, service.QuestsManager.GetQuestCategoryProgress(PizzaQuestCategory.Speed));
		Assert.Equal(30, service.PlayerStats.Prestige);
		Assert.Equal(1, service.QuestsManager.QuestsCompletedDailyCounter);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void RerollingTheOnlyQuestOfItsCategoryKeepsItActiveAndThePerkUnspent()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start();
		RerollQuestPizzaPerk perk = AddPerk<RerollQuestPizzaPerk>(InactiveHolder(), 31, 1);
		SkillSystemWith(perk);
		service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Base).Complete();
		Assert.Equal(1011, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quantity).Id);

		// No other quantity quest is shipped.
		service.QuestsManager.RerollQuest(PizzaQuestCategory.Quantity);

		// With no other quest to swap in, the active one is kept and the perk's use is not spent,
		// so UsageLeft stays 1.
		Assert.Equal(1011, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quantity)?.Id);
		Assert.Equal(1, perk.UsageLeft);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheChefKnowsBestPerkGivesEveryOrderedToppingGoldOnlyWhileUnlocked()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start();
		MaxIngredientsScorePizzaPerk perk = AddPerk<MaxIngredientsScorePizzaPerk>(InactiveHolder(), 32, 0);
		SkillSystemWith(perk);
		var order = new PizzaOrder(1003, 0, PizzaSize.Medium, PizzaWorld.Napoli, -1, new List<int> { PizzaWorld.Basil, PizzaWorld.Mozzarella }, 35f, 6);
		var scoring = new PizzaIngredientsScoring(BakedPizza(100f));

		// While the perk is unlocked the order scores Gold; the cast exposes the cell's
		// per-ingredient stage results.
		var withPerk = (PizzaIngredientsScoring.OrderSummaryDataIngredientScoreCell)scoring.GetScore(order);
		perk.ForceSetUnlock(false);
		OrderSummaryDataScoreCell without = scoring.GetScore(order);

		Assert.Equal(OrderSummaryData.ScoreType.Gold, withPerk.Score);
		// Only Basil appears among the ingredient scores although Mozzarella was ordered too;
		// every stage of Basil is passed.
		Assert.Equal(new[] { PizzaWorld.Basil }, withPerk.ingredientScores.Keys);
		Assert.All(withPerk.ingredientScores[PizzaWorld.Basil], entry => Assert.True(entry.Value));
		// With the perk locked again, the same pizza and order score None and every stage fails.
		Assert.Equal(OrderSummaryData.ScoreType.None, without.Score);
		Assert.All(without.StagesResult, stage => Assert.False(stage.Value));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ADayRunsFromPizzaTimeThroughOvertimeToFreeTimeWhileOrdersAreOpen()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start();
		// Prestige is added before the day: starting the day clears only the daily figure, not the
		// total.
		service.PlayerStats.AddPrestige(20);
		PizzaDayFlowManager day = service.PizzaDayFlow;
		var phases = new List<PizzaDayPhase>();
		day.OnPhaseChanged += phases.Add;
		int dayBefore = service.PizzaTime.CurrentDay;

		day.PrepareDay();
		day.StartDay();
		bool takesOrders = day.CanTakeOrders;
		// An open order started during pizza time keeps overtime from ending the day.
		service.OrdersManager.StartOrder(Game.Configurations.Pizza.Orders.GetOrderByID(1001), new List<int> { PizzaWorld.Napoli }, new List<int> { PizzaWorld.Marinara }, new List<int>(), false);
		day.NextPhase();
		bool canEndInOvertime = day.CanEndDay;
		day.NextPhase();

		Assert.True(takesOrders);
		Assert.Equal(dayBefore + 1, service.PizzaTime.CurrentDay);
		Assert.Equal(0, service.PlayerStats.DailyPrestige);
		Assert.Equal(20, service.PlayerStats.Prestige);
		// The three phases follow in order, each raising OnPhaseChanged once.
		Assert.Equal(new[] { PizzaDayPhase.PizzaTime, PizzaDayPhase.PizzaOverTime, PizzaDayPhase.FreeTime }, phases);
		Assert.False(canEndInOvertime);
		Assert.True(day.CanEndDay);
		Assert.False(day.CanTakeOrders);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void PrestigeRaisesTheLevelAndTierOnlyWhenAThresholdIsCrossed()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start();
		var levels = new List<int>();
		service.PlayerStats.PrestigeLevelChanged += level => levels.Add(level.Level);

		// 40 + 40 = 80 stays below the first threshold, so no level event fires and the tier is 0.
		// The next 20 make 100, which crosses it once and raises the tier to 1.
		service.PlayerStats.AddPrestige(40);
		service.PlayerStats.AddPrestige(40);
		int tierBefore = service.PlayerStats.GetPlayerTier();
		service.PlayerStats.AddPrestige(20);

		Assert.Equal(new[] { 1 }, levels);
		Assert.Equal(0, tierBefore);
		Assert.Equal(1, service.PlayerStats.GetPlayerTier());
		// Daily prestige sums all three additions: 100.
		Assert.Equal(100, service.PlayerStats.DailyPrestige);
	}

	[Fact]
	public void TheOvenQuestSavedMidCountdownIsLoadedBackWithTheTimeItHadLeft()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start();
		var quest = ScriptableObject.CreateInstance<KeepFurnanceBusyQuest>();
		// The quest is made by hand: its private fields are set by reflection and it is registered
		// as active, so it needs no shipped data.
		PizzaWorld.Set(quest, "id", 1099);
		PizzaWorld.Set(quest, "wantedTime", 60f);
		PizzaWorld.Get<List<PizzaQuest>>(service.QuestsManager, "quests").Add(quest);
		PizzaWorld.Get<List<int>>(service.QuestsManager, "activeQuests").Add(quest.Id);
		// The oven has been kept busy for 20 s of the minute when the day is saved.
		PizzaWorld.Set(quest, "RemainingTime", 40f);

		// Saving and loading straight back restores the quest. Three engine steps then let its
		// countdown resume from the loaded 40 s, which is why a value just under 40 is accepted.
		service.QuestsManager.SaveYourself().AfterLoad();
		EngineLoop.Step(3);

		Assert.True(quest.Active);
		Assert.InRange(quest.RemainingTime, 39f, 40f);
		Assert.Empty(errors.All);
	}
}
