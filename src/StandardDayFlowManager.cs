/*
 * Runs the daily cycle of the kitchen: it prepares the clock, starts a day, and plays the
 * end-of-day sequence as a coroutine. EndDay is the entry point. It stops time, finishes recipes
 * and launches NextDayCoroutine. That coroutine locks input, waits on each summary window in turn,
 * processes kitchen objects, prepares and starts the next day, saves, and then restores input and
 * audio. DuringNextDayCoroutine blocks a second run while the sequence is active and is cleared on
 * both of the coroutine's exit paths.
 */
using CS.CookingSchool;
using CS.GUI;
using CS.GUI.ScreenUI;
using DarkTonic.MasterAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static WI.PlayerStats;
using RecipeMenu;
using WI;

public class StandardDayFlowManager : DayFlowManager
{
    /// <summary>
    /// Raised at the very start of NextDayCoroutine, including in sandbox mode just before it exits
    /// early.
    /// </summary>
    public Action EndOfDayBegan;
    /// <summary>
    /// Raised when the sequence finishes, both on the sandbox early exit and after the full flow.
    /// </summary>
    public Action EndOfDayEnded;

    public override void PrepareDay()
    {
        Game.CurrentGameService.Time.PrepareNextDay();
    }

    public override void StartDay()
    {
        // With a menu service present, HandleNewDay is handed to NotifyDayStarted as a callback
        // instead of being called here; without one the day starts at once.
        if (Game.Services.TryGetService(out ClassicGameService classicGameService) && classicGameService.MenuService != null)
        {
            classicGameService.MenuService.NotifyDayStarted(HandleNewDay);
        }
        else
        {
            HandleNewDay();
        }
    }

    /// <summary>
    /// Order matters: the event manager moves to the next day, then the clock starts, then
    /// OnDayStarted runs.
    /// </summary>
    private void HandleNewDay()
    {
        // Always a new day, there is no going back.
        EventsManager.Me.NextDay();

        Game.CurrentGameService.Time.StartDay();

        OnDayStarted();
    }

    public override void EndDay()
    {
        // Returns silently while an asset bundle loads or a previous end-of-day sequence is still
        // running, so repeated calls start only one coroutine.
        if (Game.AssetBundles.IsLoadingAnyAssetBundle || DuringNextDayCoroutine) return;
        // Set before the coroutine starts; only NextDayCoroutine clears it again.
        DuringNextDayCoroutine = true;
        Game.CurrentGameService.Time.timeRunning = false;

        RecipesManager.Me.FinishDay();

        Game.Coroutines.StartCoroutine(NextDayCoroutine());
    }

	/// <summary>
	/// onEnd runs right after StartDay; EndDay starts the coroutine without one.
	/// </summary>
	IEnumerator NextDayCoroutine(Action onEnd = null)
	{
		EndOfDayBegan?.Invoke();

        GUIKitchen.Me.BlockPauseMenu(true);

        // In sandbox the coroutine stops here, after releasing the pause menu and the running flag.
        if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
		{
			GUIKitchen.Me.BlockPauseMenu(false);
			DuringNextDayCoroutine = false;
			EndOfDayEnded?.Invoke();
			yield break;
		}

		LanleTix.Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.NoRefundDay);

		var menuService = null as RecipeMenu.MenuService;
		if (Game.Services.TryGetService(out ClassicGameService classicGameService) && classicGameService.MenuService != null)
		{
			menuService = classicGameService.MenuService;
		}

		// Names the save written for the custom-menu step; the same name is used to delete that
		// save if the player goes to a contest before the menu introduction.
		const string TutorialFile = "EnableCustomMenu";

		// The property pattern yields false for a null service, so doTutorial also guarantees
		// menuService is non-null wherever it is later used.
		bool doTutorial = menuService is { MenuItemsManager: { IsRecipeThresholdReached: true }, IsMenuEnabled: true };
		if (doTutorial && !menuService.IsTutorialFinished)
		{
			Game.SaveLoadManager.Save(TutorialFile);
		}

		RecipesManager.Me.active = false;

		// Recipes are inactive during this two-second wait, and clicks are disabled only after it.
		yield return new WaitForSeconds(2f);

		Game.KitchenServices.KitchenInput.DisableClick();

        yield return Game.Coroutines.StartCoroutine(CloseBoxOfStuff());

        yield return Game.Coroutines.StartCoroutine(CompleteCurrentStrategy());

        yield return Game.Coroutines.StartCoroutine(LockPlayerStand());

        UpdatePlayerFame();

        Game.CurrentClassicGameService.DailyQuests.GetQuestsRewards();

		// The returned record provides the day number and the daily experience that both summaries
		// show; contest experience is added to it before the contest summary opens.
		var dayNum = PlayerStats.Me.NextDay();
		var lastDay = PlayerStats.Me.SecondToLastDay;		

		// Stays 0 on non-contest days but is still passed to the day summary.
		int dishes = 0;

		if (EventsManager.Me.ContestDay)
		{
			var result = PlayerStats.Me.GetContestScore(dayNum.dayNum, out dishes);
			dayNum.dailyExp.Add(PlayerStats.ExperienceType.Contest, Constants.Me.GetContestExperince(dishes));

			GUIKitchen.Me.contestSummary.PrepareContestSummary(dishes, result, dayNum, lastDay);
			GUIKitchen.Me.contestSummary.OpenWindow();

			// Each of these wait loops polls once per frame until its window reports acceptance.
			while (!GUIKitchen.Me.contestSummary.Accepted)
			{
				yield return null;
			}
		}

		Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
		LanleTix.Singleton<PhotoModeEffects>.Me.BlockPhotomode = true;
        LanleTix.Singleton<ActionsManager>.Me.StandardActionsAreLocked = true;

        GUIKitchen.Me.daySummary.OpenWindow(dayNum, lastDay, dishes);

		while (!GUIKitchen.Me.daySummary.Accepted)
		{
			yield return null;
		}

		Game.CurrentClassicGameService.DailyQuests.ClearQuests(true);

		// Broken objects still in the kitchen at this point earn the dirty-kitchen milestone.
		if(Game.KitchenServices.FracturedObjects.FracturedObjectsCount > 0)
		{
			PlayerStats.Me.AchieveMilestone(PlayerStats.Milestones.DirtyKitchenAtEndDay);
		}

		if (PlayerStats.Me.jurorToAppear)
		{
            EventsManager.Me.CreateIntercomCustomEvent("EVENT_FAME_EXAM_TOMORROW", Intercom.Speaker.Manager, Intercom.Attitude.Positive, null, true);

            // The short delay comes before polling the intercom, which then blocks until nothing
            // is queued or showing.
            yield return new WaitForSeconds(0.5f);

            while (GUIKitchen.Me.intercom.HasSomethingToShow || GUIKitchen.Me.intercom.ShowsAnything)
			{
				yield return null;
			}
		}

		// Audio stays muted through all remaining windows and is restored only after the final
		// fade-out.
		MasterAudio.MuteEverything();
        MusicManager.Me.InstantMute(MusicManager.MusicMode.Radio);		
        yield return Game.Coroutines.StartCoroutine(FadeIn());

		yield return Game.Coroutines.StartCoroutine(ToggleBackground(true));

		GUIKitchen.Me.experienceController.ShowFlow();

		while (!GUIKitchen.Me.experienceController.Ended)
		{
			yield return null;
		}

		Game.KitchenServices.KitchenInput.SetCursor(true, false);

		GUIKitchen.Me.dayend.ShowDayEnd();

		// These run while the day-end screen is showing, before OnDayEnded.
		ProcessTimersAtEndOfDay();
		ProcessInfiniteProductsAtEndOfDay();
		ProcessSwitchesAtEndOfDay();		
		ProcessMicrowavesAtEndOfDay();
		ProcessPhonesAtEndOfDay();
		ProcessPerksAtEndOfDay();

		while (GUIKitchen.Me.dayend.IsShowing)
		{
			yield return null;
		}

		// Runs after the day-end screen closes; PrepareDay then readies the clock before StartDay
		// further down.
		ProcessPlayerMovableAtEndOfDay();
		OnDayEnded();		
		PrepareDay();		

		if (doTutorial)
		{
			GUIKitchen.Me.BasicCustomMenu.GUIRecipeMenuCreationView.AvailableRecipesPanel.Init();
			GUIKitchen.Me.BasicCustomMenu.OpenWindow();

			if (EventsManager.Me.contestToTrigger != null)
			{
                // With a contest pending, the flow waits until the menu window sets
                // isAttendingContest to true or false.
                yield return new WaitUntil(() => { return GUIKitchen.Me.BasicCustomMenu.isAttendingContest != null; });
            }

			// Comparing with true treats both null and false as not attending.
			if (GUIKitchen.Me.BasicCustomMenu.isAttendingContest != true)
			{
				if (!menuService.IsTutorialFinished)
				{					
					PizzaTutorialController.Me?.StartTutorial(false);

					yield return new WaitUntil(() => { return menuService.wasAlreadyIntroduced; });

					if (!menuService.IsMenuEnabled)
					{
                        PizzaTutorialController.Me?.SetCurrentPhaseInstance(null);
                        PizzaTutorialController.Me?.SkipTutorial();
                    }
				}

                menuService.RequeueIntercomMessages();

                yield return new WaitUntil(() => { return menuService.MenuItemsManager.IsPickingMenuFinished; } );

                PizzaTutorialController.Me?.SkipTutorial();
            }

			// Going to a contest before the menu introduction requeues messages and deletes the
			// tutorial save.
			if (!menuService.wasAlreadyIntroduced && GUIKitchen.Me.BasicCustomMenu.isAttendingContest == true)
			{
				menuService.RequeueIntercomMessages();

                Game.SaveLoadManager.RemoveSaveFile(Game.Saves.SavePath + "/" + TutorialFile);
			}
        }

        // StartDay can pass HandleNewDay to the menu service rather than calling it directly.
        StartDay();

        onEnd?.Invoke();

		RecipesManager.Me.disallowRecipeTrigger = false;

        // The quick save happens after the new day is started but before input and audio are
        // restored.
        Game.SaveLoadManager.QuickSave();

        GUIKitchen.Me.dayend.HideDayEnd();

		yield return Game.Coroutines.StartCoroutine(ToggleBackground(false));

		yield return Game.Coroutines.StartCoroutine(FadeOut());

        Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;

        MusicManager.Me.InstantUnmute(MusicManager.MusicMode.Radio);
        MasterAudio.UnmuteEverything();

		LanleTix.Singleton<PhotoModeEffects>.Me.BlockPhotomode = false;
        LanleTix.Singleton<ActionsManager>.Me.StandardActionsAreLocked = false;

        Game.KitchenServices.KitchenInput.EnableClick();

		RecipesManager.Me.active = true;

        ScreenGUI.Me?.RefreshOpened();

        GUIKitchen.Me.BlockPauseMenu(false);

		// Cleared only once everything is restored, so EndDay stays blocked for the whole
		// sequence.
		DuringNextDayCoroutine = false;

        EndOfDayEnded?.Invoke();
    }

	/// <summary>
	/// Applies a fame penalty only if the fame level is above 0, fame is below that level's
	/// minimum, and the first-star milestone was earned. The target is ceil(minFame ×
	/// FameLostPercentage), and the difference from current fame is passed to ChangeFame. For
	/// example, minFame 120 with a percentage of 0.25 gives a target of 30; with fame at 10,
	/// ChangeFame receives 20.
	/// </summary>
	private void UpdatePlayerFame()
	{
		var fameInfo = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel);

		if (fameInfo.level > 0 && 
			PlayerStats.Me.fame < fameInfo.minFame && 
			PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.FirstStarEarned))
		{
			var addStars = Mathf.CeilToInt(fameInfo.minFame * Constants.Me.FameLostPercentage);

            var changedFameLevel = PlayerStats.Me.ChangeFame(addStars - PlayerStats.Me.fame);

			PlayerStats.Me.ChangeFameLevel(changedFameLevel);

			LanleTix.Singleton<EventsManager>.Me.InvokeEvent("FameLost");
		}
	}
}
