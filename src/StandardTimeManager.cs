/*
 * Advances the in-game clock for the standard game mode. It converts real seconds into game
 * seconds with a speed factor for each day phase, worked out from the current fame level. Each
 * update moves the Day timestamp forward, switches phases and fires phase events, and ends the day
 * at the EndDay hour. It then raises second, minute, hour and next-day events as those units
 * change. A three-valued recipe time constraint (stored as -1/0/1) can pause the clock just before
 * cleaning until all recipes are done. Save data restores the time once the skill system has
 * loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CS.CookingSchool;
using CS.GUI.TV;
using Newtonsoft.Json;
using UnityEngine;
using WI;

public class StandardTimeManager : TimeManager
{
	/// <summary>
	/// Game seconds per real second for each phase, rebuilt by SetAccelerationValues.
	/// </summary>
	private Dictionary<DayTimeType, float> dayTimeAccelerations = new Dictionary<DayTimeType, float>();

	private const int DAY_END_OFFSET_IN_MINUTES = 3;

	public DayTimeType currentDayTime;

	/// <summary>
	/// Encoded as 1 = true, -1 = false and 0 = not set, so it can be saved as an int.
	/// </summary>
	private int isRecipeTimeConstrained;

	public Action<bool> RecipeTimeConstrainChanged;

	private DateTime Day { get; set; }

	public bool? IsRecipeTimeConstrained
	{
		get
		{
			// In sandbox mode the constraint always reads as false, whatever is stored.
			if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				return false;
			}
			switch (isRecipeTimeConstrained)
			{
			case -1:
				return false;
			case 1:
				return true;
			default:
				return null;
			}
		}
		private set
		{
			bool b = true;
			isRecipeTimeConstrained = ((value == b) ? 1 : ((value == false) ? (-1) : 0));
		}
	}

	/// <summary>
	/// Speed factor of the current phase, read from dictionary entries written by
	/// SetAccelerationValues or OverrideAccelerationValue.
	/// </summary>
	public float TimeAcceleration
	{
		get
		{
			float value = 1f;
			dayTimeAccelerations.TryGetValue(GetCurrentDayTime, out value);
			return value;
		}
	}

	/// <summary>
	/// Picks the phase whose start hour is the smallest one still after the current Hour. With
	/// starts at 8, 12, 18 and 22 and Hour 13, the result is the phase starting at 18. If no start
	/// hour lies ahead, it falls back to Preparation.
	/// </summary>
	private DayTimeType NextPhase
	{
		get
		{
			DayTimeType result = DayTimeType.Preparation;
			Constants.Me.GetDayTypeTimeHour(GetCurrentDayTime);
			float nextPhaseHour = 24f;
			DayTimeType[] dayTimeTypes = (DayTimeType[])Enum.GetValues(typeof(DayTimeType));
			foreach (DayTimeType dayTimeType in dayTimeTypes)
			{
				int dayTypeTimeHour = Constants.Me.GetDayTypeTimeHour(dayTimeType);
				if (Hour < (float)dayTypeTimeHour && dayTypeTimeHour < nextPhaseHour)
				{
					result = dayTimeType;
					nextPhaseHour = dayTypeTimeHour;
				}
			}
			return result;
		}
	}

	public DayTimeType GetCurrentDayTime => currentDayTime;

	public override void Deinitialize()
	{
		if (SkillSystem.TryGetSkillStatic<LongerCleaningPhaseTime>(out var outSkill))
		{
			outSkill.OnLevelUpgrade -= OverrideAccelerationValueOnSkillUpgrade;
		}
		SetIsRecipeTimeConstrained(null);
		base.Deinitialize();
	}

	public override void ApplySaveData(TimeManagerSave timeManagerSave)
	{
		// The constraint is restored at once, while the clock itself waits inside the coroutine
		// until the skill system has loaded.
		Game.Coroutines.StartCoroutine(ApplySaveDataRoutine());
		if (timeManagerSave is StandardTimeManagerSave standardTimeManagerSave)
		{
			isRecipeTimeConstrained = standardTimeManagerSave.isRecipeTimeConstrained;
		}
		IEnumerator ApplySaveDataRoutine()
		{
			yield return new WaitUntil(() => LanleTix.TemporalSingleton<SkillSystem>.Me.IsAlreadyLoaded);
			// Hours 14 and Minutes 30 give today plus 870 minutes, which is 14:30.
			Day = DateTime.Today.AddMinutes(timeManagerSave.Minutes + timeManagerSave.Hours * 60);
			SetDayPhaseByTime(timeManagerSave.Hours);
			FameInfo info = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel);
			SetAccelerationValues(info);
			// Passing true stops restoring a time from raising a NextDay event.
			UpdateTime(true);
			if (SkillSystem.TryGetSkillStatic<LongerCleaningPhaseTime>(out var outSkill))
			{
				// Removing the handler before adding it keeps it registered only once if saves are
				// applied more than once.
				outSkill.OnLevelUpgrade -= OverrideAccelerationValueOnSkillUpgrade;
				outSkill.OnLevelUpgrade += OverrideAccelerationValueOnSkillUpgrade;
			}
		}
	}

	public void OnRecipeTimeConstrainChanged()
	{
		bool isConstrained = IsRecipeTimeConstrained.HasValue && IsRecipeTimeConstrained.Value;
		RecipeTimeConstrainChanged?.Invoke(isConstrained);
	}

	protected override TimeManagerSave CreateSaveInstance()
	{
		return new StandardTimeManagerSave
		{
			isRecipeTimeConstrained = isRecipeTimeConstrained
		};
	}

	private void OverrideAccelerationValueOnSkillUpgrade(int level)
	{
		FameInfo fameLevelInfo = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel);
		// Uses the same formula as SetAccelerationValues for Clean, so a skill that changes the
		// fame cleaning duration takes effect right away.
		OverrideAccelerationValue(DayTimeType.Clean, 60f * Constants.Me.GetDayTypeTimeDurationInHours(DayTimeType.Clean) / fameLevelInfo.CleaningPhaseInRealMinutes);
	}

	public void SetIsRecipeTimeConstrained(bool? desiredValue)
	{
		IsRecipeTimeConstrained = desiredValue;
	}

	public override void PrepareNextDay()
	{
		base.PrepareNextDay();
		FameInfo fi = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel);
		SetAccelerationValues(fi);
		if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
		{
			Day = DateTime.Today.AddHours(Constants.Me.GetDayTypeTimeHour(DayTimeType.Preparation));
			InvokeOnNormalDayStart();
		}
		else
		{
			// In sandbox mode the clock is set far into the past instead of to the preparation
			// hour, and no normal day start is announced.
			Day = DateTime.Today.AddHours(-10000.0);
		}
		currentDayTime = DayTimeType.Preparation;
	}

	private void SetDayPhaseByTime(float hour)
	{
		currentDayTime = Constants.Me.GetDayPhaseOfTime(hour);
	}

	public override void StartDay()
	{
		base.StartDay();
		timeRunning = true;
		if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
		{
			if (Game.Services.TryGetService<ClassicGameService>(out var outService) && outService.MenuService != null && outService.MenuService.IsMenuEnabled)
			{
				// The only difference is the bool passed with DayStart, which depends on whether
				// the classic game's menu is enabled.
				LanleTix.Singleton<EventsManager>.Me.InvokeEvent("DayStart", 0f, true);
			}
			else
			{
				LanleTix.Singleton<EventsManager>.Me.InvokeEvent("DayStart", 0f, false);
			}
		}
		UpdateTime();
	}

	public void SkipToCleaning()
	{
		Day = DateTime.Today.AddHours(Constants.Me.GetDayTypeTimeHour(DayTimeType.Clean));
		UpdateTime();
	}

	public override void SkipToNextDayPhase()
	{
		base.SkipToNextDayPhase();
		DayTimeType nextPhase = NextPhase;
		Day = DateTime.Today.AddHours(Constants.Me.GetDayTypeTimeHour(nextPhase));
		currentDayTime = nextPhase;
		UpdateTime();
	}

	public override void UpdateDayTime(float timeInRealSecondsSinceLastCheck)
	{
		base.UpdateDayTime(timeInRealSecondsSinceLastCheck);
		if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox) || !timeRunning)
		{
			return;
		}
		if ((bool)CookSchoolManager.Me && (bool)CookSchoolManager.Me.CurrentClass)
		{
			return;
		}
		bool? isRecipeTimeConstrained = IsRecipeTimeConstrained;
		// With Clean starting at 18, the threshold is 18·60 − 3 = 1077 minutes, which is 17:57.
		// The coroutine sets timeRunning to false before its first yield, so later updates return
		// early and don't start it again. The current call still advances time.
		if (isRecipeTimeConstrained == false && isRecipeTimeConstrained.HasValue && LanleTix.TemporalSingleton<RecipesManager>.Me.currentRecipes.Count > 0 && Hour * 60 + Minute >= Constants.Me.GetDayTypeTimeHour(DayTimeType.Clean) * 60f - 3f)
		{
			Game.Coroutines.StartCoroutine(StopTimeUntilAllRecipesFinished());
		}
		// Two real seconds at an acceleration of 30 move the clock by 60 game seconds.
		float gameSeconds = timeInRealSecondsSinceLastCheck * TimeAcceleration;
		Day = Day.AddSeconds(gameSeconds);
		TimeSpan timeOfDay = Day.TimeOfDay;
		// EndDay is asked for on every update at or past that hour, except during the first-play
		// tutorial or a cooking class.
		if (timeOfDay.Hours >= Constants.Me.GetDayTypeTimeHour(DayTimeType.EndDay) && !FirstPlayTutorial.Active && !CookSchoolManager.Active)
		{
			Debug.Log("END DAY");
			Game.CurrentGameService.DayFlow.EndDay();
		}
		if (timeOfDay.Hours < Constants.Me.GetDayTypeTimeHour(DayTimeType.EndDay))
		{
			DayTimeType dayPhaseOfTime = Constants.Me.GetDayPhaseOfTime(Hour);
			// The phase changes only while the time lies between the current phase's start hour
			// and the next phase's start hour.
			if (timeOfDay.Hours >= (float)Constants.Me.GetDayTypeTimeHour(GetCurrentDayTime) && timeOfDay.Hours < (float)Constants.Me.GetDayTypeTimeHour(NextPhase) && GetCurrentDayTime != dayPhaseOfTime)
			{
				currentDayTime = dayPhaseOfTime;
				if (dayPhaseOfTime == DayTimeType.Serve)
				{
					// Entering Serve also slows the stands' time acceleration and announces
					// ServingStart; entering Clean announces ServingEnd.
					Game.KitchenServices.Stands.DecreaseTimeAcceleration(true);
					LanleTix.Singleton<EventsManager>.Me.InvokeEvent("ServingStart", 0f, false);
				}
				else if (dayPhaseOfTime == DayTimeType.Clean)
				{
					LanleTix.Singleton<EventsManager>.Me.InvokeEvent("ServingEnd", 0f, false);
				}
			}
		}
		else
		{
			currentDayTime = DayTimeType.EndDay;
		}
		TVUI.ToggleOptionToSkipTime();
		// The checks are nested: a new minute is looked at only when the second changed, and a new
		// hour only when the minute changed. Events go out from the largest unit to the smallest.
		// An hour lower than before, as at midnight, also raises NextDay.
		if (Second != timeOfDay.Seconds)
		{
			Second = timeOfDay.Seconds;
			if (Minute != timeOfDay.Minutes)
			{
				Minute = timeOfDay.Minutes;
				if (Hour != timeOfDay.Hours)
				{
					int hour = Hour;
					Hour = timeOfDay.Hours;
					if (Hour < hour)
					{
						Raise(TimeEventType.NextDay);
					}
					Raise(TimeEventType.NextHour);
				}
				Raise(TimeEventType.NextMinute);
			}
			Raise(TimeEventType.NextSecond);
		}
	}

	public float GetPhaseAcceleration(DayTimeType phase)
	{
		float value = 1f;
		dayTimeAccelerations.TryGetValue(phase, out value);
		return value;
	}

	public float GetServeTimeStart()
	{
		return Constants.Me.GetDayTypeTimeHour(DayTimeType.Serve);
	}

	public float GetServePeriodTimeInSeconds()
	{
		return Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel).serveTimeInRealMinutes * 60f;
	}

	/// <summary>
	/// Sets Second, Minute and Hour straight from Day after a jump and refreshes registered events.
	/// It does nothing while a cooking class is active.
	/// </summary>
	private void UpdateTime(bool withoutCheckNextDayCondition = false)
	{
		if (CookSchoolManager.Active)
		{
			return;
		}
		TimeSpan timeOfDay = Day.TimeOfDay;
		Second = timeOfDay.Seconds;
		Minute = timeOfDay.Minutes;
		int hour = Hour;
		Hour = timeOfDay.Hours;
		UpdateAllRegisteredEvents();
		if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox) && !withoutCheckNextDayCondition && Hour < hour)
		{
			Raise(TimeEventType.NextDay);
		}
	}

	/// <summary>
	/// Each factor is game seconds per real second: a 4-hour serve phase lasting 8 real minutes
	/// gives 60·4/8 = 30. EndDay runs at real time.
	/// </summary>
	private void SetAccelerationValues(FameInfo fi)
	{
		dayTimeAccelerations.Clear();
		dayTimeAccelerations.Add(DayTimeType.Preparation, 60f * Constants.Me.GetDayTypeTimeDurationInHours(DayTimeType.Preparation) / fi.PreparationPhaseInRealMinutes);
		dayTimeAccelerations.Add(DayTimeType.Serve, 60f * Constants.Me.GetDayTypeTimeDurationInHours(DayTimeType.Serve) / fi.serveTimeInRealMinutes);
		dayTimeAccelerations.Add(DayTimeType.Clean, 60f * Constants.Me.GetDayTypeTimeDurationInHours(DayTimeType.Clean) / fi.CleaningPhaseInRealMinutes);
		dayTimeAccelerations.Add(DayTimeType.EndDay, 1f);
	}

	private void OverrideAccelerationValue(DayTimeType typeToOverride, float desiredValue)
	{
		// The phase that is running now is never changed; a request for it is logged and ignored.
		if (GetCurrentDayTime == typeToOverride)
		{
			Debug.LogError("Trying to override - " + typeToOverride + " - but it is the current day time, early return");
			return;
		}
		if (dayTimeAccelerations.ContainsKey(typeToOverride))
		{
			dayTimeAccelerations[typeToOverride] = desiredValue;
		}
		else
		{
			Debug.LogError("Desired type to override - " + typeToOverride + " - was not included in the dictionary");
		}
	}

	/// <summary>
	/// Holds the clock until the recipe list is empty, then lets it run again.
	/// </summary>
	private IEnumerator StopTimeUntilAllRecipesFinished()
	{
		timeRunning = false;
		yield return new WaitUntil(() => LanleTix.TemporalSingleton<RecipesManager>.Me.currentRecipes.Count == 0);
		timeRunning = true;
	}

	private class StandardTimeManagerSave : TimeManagerSave
	{
		public int isRecipeTimeConstrained;

		public override void AfterLoad()
		{
			base.AfterLoad();
			// Turns the stored int back into the nullable flag on the current classic game's time
			// manager. Any value other than -1 or 1 means not set.
			switch (isRecipeTimeConstrained)
			{
			case -1:
				Game.CurrentClassicGameService.StandardTime.SetIsRecipeTimeConstrained(false);
				break;
			case 1:
				Game.CurrentClassicGameService.StandardTime.SetIsRecipeTimeConstrained(true);
				break;
			default:
				Game.CurrentClassicGameService.StandardTime.SetIsRecipeTimeConstrained(null);
				break;
			}
		}
	}
}
