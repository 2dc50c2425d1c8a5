using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pizza;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PizzaProgressTests
{
	private static T Quest<T>(int id, PizzaQuestCategory category, int tier, bool challenge, int prestige, string extra = "") where T : PizzaQuest
	{
		var quest = ScriptableObject.CreateInstance<T>();
		JsonUtility.FromJsonOverwrite("{\"id\":" + id + ",\"tier\":" + tier + ",\"category\":" + (int)category + ",\"challenge\":" + (challenge ? "true" : "false") +
			",\"reward\":{\"prestige\":" + prestige + ",\"perkId\":0}" + extra + "}", quest);
		return quest;
	}

	private static PizzaBase BakedPizza(float heat)
	{
		return PizzaWorld.Pizza(new PizzaDoughStats(new Dictionary<int, float> { { PizzaWorld.Flour, 60f } }, PizzaDoughState.Perfect, 7), 2, heat);
	}

	private static T AddPerk<T>(GameObject holder, int id, int usesPerDay) where T : BasicPerk
	{
		T perk = holder.AddComponent<T>();
		perk.ID = id;
		if (perk is MultiplePerDayPerk)
		{
			PizzaWorld.Set(perk, "maxUsesPerDay", usesPerDay);
		}
		perk.ForceSetUnlock(true);
		return perk;
	}

	/// <summary>
	/// The pizza skill system as the kitchen holds it: the perks sit beside it and are known to it
	/// when it wakes.
	/// </summary>
	private static PizzaSkillSystem SkillSystemWith(params BasicPerk[] perks)
	{
		GameObject holder = perks[0].gameObject;
		PizzaSkillSystem skills = holder.AddComponent<PizzaSkillSystem>();
		PizzaWorld.Set(skills, "perks", perks.ToList());
		PizzaWorld.Set(skills, "skills", new List<BasicSkill>());
		var perkData = (IList)System.Activator.CreateInstance(typeof(PizzaSkillSystem).GetField("perkDataCollection", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType);
		PizzaWorld.Set(skills, "perkDataCollection", perkData);
		holder.SetActive(true);
		return skills;
	}

	private static GameObject InactiveHolder()
	{
		var holder = new GameObject("Perks");
		holder.SetActive(false);
		return holder;
	}

	[Fact]
	public void AnOrderQuestCountsGoodPizzasRestartsOnAPoorOneAndPaysItsPrestigeWhenDone()
	{
		PizzaService service = PizzaWorld.Start();
		service.PlayerStats.Initialize(null);
		service.OrdersSummaryManager.Initialize();
		EndOrderPizzaQuest goodDough = Quest<EndOrderPizzaQuest>(0, PizzaQuestCategory.Base, 0, false, 30,
			",\"ordersToEnd\":2,\"resetWhenNotMatched\":true,\"checkScore\":true,\"scoreSource\":0,\"minimumScoreToMatch\":3,\"mustHaveSources\":[]");
		EndOrderPizzaQuest following = Quest<EndOrderPizzaQuest>(1, PizzaQuestCategory.Base, 0, false, 0, ",\"ordersToEnd\":5,\"mustHaveSources\":[]");
		service.QuestsManager.Initialize(new List<PizzaQuest> { goodDough, following });
		var completed = new List<int>();
		service.QuestsManager.QuestCompleted += quest => completed.Add(quest.Id);
		var order = new PizzaOrder(3, 0, PizzaSize.Medium, 7, -1, new List<int>(), 40f, 6);
		PizzaBase good = BakedPizza(100f);
		PizzaBase raw = BakedPizza(40f);

		service.OrdersSummaryManager.CollectOrderSummary(good, order);
		service.OrdersSummaryManager.CollectOrderSummary(raw, order);
		service.OrdersSummaryManager.CollectOrderSummary(good, order);

		Assert.Empty(completed);
		Assert.Equal(0, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Base).Id);

		service.OrdersSummaryManager.CollectOrderSummary(good, order);

		Assert.Equal(new[] { 0 }, completed);
		Assert.Equal(30, service.PlayerStats.Prestige);
		Assert.Equal(1, service.QuestsManager.QuestsCompletedDailyCounter);
		Assert.Equal(1, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Base).Id);
		Assert.Equal(4, service.OrdersSummaryManager.GetHistory().Count);
	}

	[Fact]
	public void AfterTheBaseQuestsEachCategoryOffersItsTierThenItsChallengeAndTiersRiseWithCompletions()
	{
		PizzaService service = PizzaWorld.Start();
		service.PlayerStats.Initialize(null);
		PizzaQuest[] quests =
		{
			Quest<EndOrderPizzaQuest>(0, PizzaQuestCategory.Base, 0, false, 0, ",\"mustHaveSources\":[]"),
			Quest<EndOrderPizzaQuest>(10, PizzaQuestCategory.Quality, 0, false, 0, ",\"mustHaveSources\":[]"),
			Quest<EndOrderPizzaQuest>(11, PizzaQuestCategory.Quality, 1, false, 0, ",\"mustHaveSources\":[]"),
			Quest<EndOrderPizzaQuest>(12, PizzaQuestCategory.Quality, 0, true, 0, ",\"mustHaveSources\":[]")
		};
		service.QuestsManager.Initialize(quests.ToList());
		var tiers = new List<int>();
		service.QuestsManager.QuestCategoryTierChanged += (category, tier) => tiers.Add(tier);

		Assert.Null(service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality));
		service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Base).Complete();
		Assert.Equal(10, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Id);
		Assert.Null(service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Speed));

		service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Complete();
		Assert.Equal(12, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Id);
		Assert.Empty(tiers);
		Assert.False(service.QuestsManager.IsCategoryCompleted(PizzaQuestCategory.Quality));

		service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Complete();
		Assert.Equal(new[] { 1 }, tiers);
		Assert.Equal(11, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Id);
		Assert.Equal(0, service.QuestsManager.GetQuestCategoryProgressInTier(PizzaQuestCategory.Quality));
		Assert.True(service.QuestsManager.IsCategoryCompleted(PizzaQuestCategory.Quality));
		Assert.True(service.QuestsManager.IsCategoryCompleted(PizzaQuestCategory.Base));
		Assert.False(service.QuestsManager.IsAllCategoriesCompleted());
	}

	[Fact]
	public void TheRerollQuestPerkSwapsTheQuestWithoutCompletingItOncePerDay()
	{
		PizzaService service = PizzaWorld.Start();
		service.PlayerStats.Initialize(null);
		SkillSystemWith(AddPerk<RerollQuestPizzaPerk>(InactiveHolder(), 31, 1));
		service.QuestsManager.Initialize(new List<PizzaQuest>
		{
			Quest<EndOrderPizzaQuest>(0, PizzaQuestCategory.Base, 0, false, 0, ",\"mustHaveSources\":[]"),
			Quest<EndOrderPizzaQuest>(10, PizzaQuestCategory.Quality, 0, false, 50, ",\"mustHaveSources\":[]"),
			Quest<EndOrderPizzaQuest>(11, PizzaQuestCategory.Quality, 0, false, 50, ",\"mustHaveSources\":[]")
		});
		service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Base).Complete();
		int first = service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Id;
		var rerolled = new List<int>();
		service.QuestsManager.QuestRerolled += quest => rerolled.Add(quest.Id);

		service.QuestsManager.RerollQuest(PizzaQuestCategory.Quality);
		int second = service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Id;
		service.QuestsManager.RerollQuest(PizzaQuestCategory.Quality);

		Assert.NotEqual(first, second);
		Assert.Equal(new[] { second }, rerolled);
		Assert.Equal(second, service.QuestsManager.GetActiveQuest(PizzaQuestCategory.Quality).Id);
		Assert.Equal(0, service.QuestsManager.GetQuestCategoryProgress(PizzaQuestCategory.Quality));
		Assert.Equal(0, service.PlayerStats.Prestige);
		Assert.Equal(1, service.QuestsManager.QuestsCompletedDailyCounter);
	}

	[Fact]
	public void TheChefKnowsBestPerkGivesEveryOrderedToppingGoldOnlyWhileUnlocked()
	{
		PizzaWorld.Start();
		MaxIngredientsScorePizzaPerk perk = AddPerk<MaxIngredientsScorePizzaPerk>(InactiveHolder(), 32, 0);
		SkillSystemWith(perk);
		var order = new PizzaOrder(3, 0, PizzaSize.Medium, 7, -1, new List<int> { PizzaWorld.Basil, PizzaWorld.Mozzarella }, 40f, 6);
		var scoring = new PizzaIngredientsScoring(BakedPizza(100f));

		var withPerk = (PizzaIngredientsScoring.OrderSummaryDataIngredientScoreCell)scoring.GetScore(order);
		perk.ForceSetUnlock(false);
		OrderSummaryDataScoreCell without = scoring.GetScore(order);

		Assert.Equal(OrderSummaryData.ScoreType.Gold, withPerk.Score);
		Assert.Equal(new[] { PizzaWorld.Basil }, withPerk.ingredientScores.Keys);
		Assert.All(withPerk.ingredientScores[PizzaWorld.Basil], entry => Assert.True(entry.Value));
		Assert.Equal(OrderSummaryData.ScoreType.None, without.Score);
		Assert.All(without.StagesResult, stage => Assert.False(stage.Value));
	}

	[Fact]
	public void ADayRunsFromPizzaTimeThroughOvertimeToFreeTimeWhileOrdersAreOpen()
	{
		PizzaService service = PizzaWorld.Start();
		service.PlayerStats.Initialize(null);
		service.OrdersManager.Initialize(2);
		service.PlayerStats.AddPrestige(20);
		PizzaDayFlowManager day = service.PizzaDayFlow;
		var phases = new List<PizzaDayPhase>();
		day.OnPhaseChanged += phases.Add;
		int dayBefore = service.PizzaTime.CurrentDay;

		day.PrepareDay();
		day.StartDay();
		bool takesOrders = day.CanTakeOrders;
		service.OrdersManager.StartOrder(PizzaWorld.Template(3, "\"wantedPizzaSize\":2"), new List<int> { 7 }, new List<int> { 4 }, new List<int>(), false);
		day.NextPhase();
		bool canEndInOvertime = day.CanEndDay;
		day.NextPhase();

		Assert.True(takesOrders);
		Assert.Equal(dayBefore + 1, service.PizzaTime.CurrentDay);
		Assert.Equal(0, service.PlayerStats.DailyPrestige);
		Assert.Equal(20, service.PlayerStats.Prestige);
		Assert.Equal(new[] { PizzaDayPhase.PizzaTime, PizzaDayPhase.PizzaOverTime, PizzaDayPhase.FreeTime }, phases);
		Assert.False(canEndInOvertime);
		Assert.True(day.CanEndDay);
		Assert.False(day.CanTakeOrders);
	}

	[Fact]
	public void PrestigeRaisesTheLevelAndTierOnlyWhenAThresholdIsCrossed()
	{
		PizzaService service = PizzaWorld.Start();
		var levels = new List<int>();
		service.PlayerStats.PrestigeLevelChanged += level => levels.Add(level.Level);

		service.PlayerStats.AddPrestige(40);
		service.PlayerStats.AddPrestige(40);
		int tierBefore = service.PlayerStats.GetPlayerTier();
		service.PlayerStats.AddPrestige(20);

		Assert.Equal(new[] { 0, 1 }, levels);
		Assert.Equal(0, tierBefore);
		Assert.Equal(1, service.PlayerStats.GetPlayerTier());
		Assert.Equal(100, service.PlayerStats.DailyPrestige);
	}
}
