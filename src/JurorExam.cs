/*
 * Runs a juror exam on an assigned recipe: Initialize reads the star threshold and intercom
 * message keys from the action's properties and picks the juror's clock hour. Update posts each
 * message at most once, guarded by its bool: a reminder when ServeTime comes within 60 of the
 * recipe's time, order info once the recipe has started in time stage 0, and a waiter prompt once
 * that stage's currentTime passes 60. When the recipe's time stage is ENDED, EndAction compares
 * the last history entry's stars with the threshold, moves fame up past the next level or down to
 * a fraction of it, and records the change on that entry.
 */
using System;
using UnityEngine;
using WI;

public class JurorExam : BaseCsimEventAction
{
	private float JurorTimeOffset => JurorClockTime - Game.CurrentClassicGameService.StandardTime.GetServeTimeStart();

	/// <summary>
	/// Example: juror hour 14, serve start 12 and TimeAcceleration 60 give 2 / 60 * 3600 = 120.
	/// </summary>
	public float JurorOffsetInGameSeconds => JurorTimeOffset / Game.CurrentClassicGameService.StandardTime.TimeAcceleration * 60f * 60f;

    public RecipesManager.RecipeStart AssignedRecipe => assignedRecipe;

    public float F_MinStars;
	public float F_MinStarsWithPerkContacts;
	public string S_OneMinuteReminderEvent;
	public string S_DishOrderInfo;
	public string S_DishReminder;
	public float JurorClockTime;

	[HideInInspector]
	public bool reminderShowed;
	
	[HideInInspector]
	public bool orderShowed;

	[HideInInspector]
	public bool timedShowed;

	[HideInInspector]
	public bool orderReminded;

	public JurorExam()
	{
		PlayerStats.Me.jurorToAppear = false;
		needsRecipe = true;
	}

	public override void Initialize(CsimEventAction cEvent)
	{
		base.Initialize(cEvent);

		// An unlocked Contacts perk replaces the event's threshold with the perk constant.
		if (SkillSystem.TryGetPerkStatic<Contacts>(out var skillss) && skillss.IsUnlock)
        {
			F_MinStars = PerksConstants.Me.MinStars;
		}
		else
		{
			F_MinStars = cEvent.GetFloatPropertyValue("F_MinStars");
		}
		S_DishOrderInfo = cEvent.GetStringPropertyValue("S_DishOrderInfo");
		S_OneMinuteReminderEvent = cEvent.GetStringPropertyValue("S_OneMinuteReminderEvent");
		S_DishReminder = cEvent.GetStringPropertyValue("S_DishReminder");
		initialized = true;
		RandomizeJurorTime();
	}

	private void RandomizeJurorTime()
	{
		// Flooring makes the juror time a whole hour within the configured range.
		JurorClockTime = Mathf.FloorToInt(UnityEngine.Random.Range(Constants.Me.JurorHourMin, Constants.Me.JurorHourMax));
	}

	public override void Update(float pTime)
	{
		if (!initialized)
		{
			return;
		}

		if (this.assignedRecipe != null)
		{
			// Returning here leaves the remaining checks for the next Update.
			if (this.assignedRecipe.time - LanleTix.TemporalSingleton<RecipesManager>.Me.ServeTime <= 60f && !reminderShowed)
			{

				LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent(S_OneMinuteReminderEvent, Intercom.Speaker.Manager, Intercom.Attitude.Neutral, null, false);
				reminderShowed = true;
				return;
			}

			if (this.assignedRecipe.started && this.assignedRecipe.recipe.timeStage == 0 && !orderShowed)
			{
				// The threshold is shown halved, so 6 stars appears as "3".
				LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent(S_DishOrderInfo, Intercom.Speaker.Manager, Intercom.Attitude.Neutral, new[] { (F_MinStars / 2f).ToString() }, false);
				orderShowed = true;
			}

			if (this.assignedRecipe.started && this.assignedRecipe.recipe.timeStage == 0 && this.assignedRecipe.recipe.currentTime > 60f && !orderReminded)
			{
				LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent(S_DishReminder, Intercom.Speaker.Waiter, Intercom.Attitude.Neutral, null, false);
				orderReminded = true;
			}

			if (this.assignedRecipe.recipe.timeStage == Recipes.RecipeTimeStage.ENDED)
			{
				Debug.Log("RECIPE HAS BEEN GIVEN OUT");
				this.EndAction();
			}
		}
	}

	public override void EndAction()
	{
		// Grades the most recent recipe history entry; fameLevel is the level above the player's
		// current one.
		Recipes.RecipeHistory recipeHistory = PlayerStats.Me.recipesHistory[PlayerStats.Me.recipesHistory.Count - 1];
		int fameLevel = PlayerStats.Me.fameLevel + 1;
		int fame = PlayerStats.Me.fame;
		if (recipeHistory.stars >= this.F_MinStars)
		{
			Debug.Log("CONGRATS YOU JUST EARNED A STAR");
			LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent("EVENT_FAME_EXAM_SUCCESS", Intercom.Speaker.Manager, Intercom.Attitude.Neutral, null, false);
			int newFame = Constants.Me.GetFameLevelInfo(fameLevel).minFame;
			// Pass example: a next-level minimum of 1000, a minimum of 3000 for the level after it
			// and an add factor of 0.1 give 1000 + 300 = 1300; with no level after, the result is
			// 1000 + 100 = 1100.
			if (Constants.Me.fameInfos.Count > fameLevel + 1)
			{
				newFame += Mathf.FloorToInt(Constants.Me.GetFameLevelInfo(fameLevel + 1).minFame * Constants.Me.JurorPassedNextLevelFameAdd);
			}
			else
			{
				newFame += Mathf.FloorToInt(newFame * Constants.Me.JurorPassedNextLevelFameAdd);
			}
			FameInfo fameChanged = PlayerStats.Me.ChangeFame(newFame - PlayerStats.Me.fame);
			PlayerStats.Me.ChangeFameLevel(fameChanged, true, false);
		}
		else
		{
			// Fail example: a next-level minimum of 1000 and a percentage of 0.5 give a target of
			// 500, which may be above or below current fame.
			int newFame = Mathf.FloorToInt(Constants.Me.GetFameLevelInfo(fameLevel).minFame * Constants.Me.JurorFailedLevelPercentage);
			PlayerStats.Me.ChangeFame(newFame - PlayerStats.Me.fame);
			LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent("EVENT_FAME_EXAM_FAILED", Intercom.Speaker.Manager, Intercom.Attitude.Neutral, null, false);
		}
		// fame was read before any change, so the delta covers the whole outcome.
		recipeHistory.fameDelta = PlayerStats.Me.fame - fame;
		recipeHistory.scoredByJuror = true;
		LanleTix.Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.DishInspector, null);
		base.IsFinished = true;
	}
}
