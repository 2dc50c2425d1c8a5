/*
 * Runs one day of daily quests in the special-mode kitchen: a BetterDailyQuestRewards skill is
 * installed, the classic service started, the game set to career at fame level 2, and the next day
 * draws one quest from that level's pack. Fame and cash then complete it, and paying rewards adds
 * its money and experience.
 */
using System.Linq;
using CS.DailyQuests;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class SchoolDailyQuestJobTests
{
	[Fact]
	public void TheDaysQuestIsDrawnFromTheShippedPackOfTheFameLevelAndPaysItsRewardWhenDone()
	{
		using var errors = new LoggedErrors();
		SpecialModeScene.Start();
		SpecialModeScene.BuildKitchen();
		var skills = new GameObject("Skills");
		skills.SetActive(false);
		var better = skills.AddComponent<BetterDailyQuestRewards>();
		// The expected cash uses a factor of 1, so with these values the skill adds nothing to the
		// money reward.
		better.MainValues.AddRange(new[] { 0f, 0.25f });
		CareerScene.Set(skills.AddComponent<StandardSkillSystem>(), "skills", new System.Collections.Generic.List<BasicSkill> { better });
		skills.SetActive(true);
		bool ready = false;
		Game.Services.SwitchCurrentService<ClassicGameService>();
		Game.Services.InitializeCurrentService(() => ready = true);
		// Initialisation finishes through its callback, so frames are stepped, at most 60, until
		// ready is set.
		Assert.True(EngineLoop.StepUntil(() => ready, 60));
		// The career's recipe menu is left out: the day's quests do not reach it.
		typeof(GameManager).GetProperty("GameState").SetValue(GameManager.Me, GameState.Career);
		PlayerStats stats = PlayerStats.Me;
		stats.OnNewGameStart();
		stats.ChangeFameLevel(Constants.Me.GetFameLevelInfo(2), false, false);

		EventsManager.Me.NextDay();

		IDailyQuestsService quests = Game.CurrentClassicGameService.DailyQuests;
		BaseDailyQuest quest = Assert.Single(quests.CurrentQuestsRead);
		Assert.Contains(quest.DailyQuestData, Game.Configurations.Common.DailyQuests.DailyQuestsDictionary[2]);
		float cash = stats.Cash;
		// Added so the drawn quest checks as completed before rewards are paid.
		stats.ChangeFame(5);
		stats.ChangeCash(50f, PlayerStats.CashType.PROFIT);

		quests.GetQuestsRewards();

		Assert.True(quest.CheckIfCompleted());
		Assert.Equal(cash + 50f + (int)(quest.DailyQuestData.Rewards.Money * 1f), stats.Cash);
		Assert.Equal(quest.DailyQuestData.Rewards.Experience, stats.SummedDailyExp);
		Assert.Empty(errors.All);
	}
}
