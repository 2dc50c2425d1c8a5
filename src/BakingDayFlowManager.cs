/*
 * Runs the baking day cycle. StartDay restarts the clock. EndDay first checks that no asset bundle
 * is loading and no transition is running, then starts a coroutine that freezes the kitchen,
 * closes out the day's systems, shows checkout and then the summary, and starts the next day. Each
 * sub-step is awaited in turn, so checkout begins only after the fade and all end-of-day
 * processors, and the summary only after checkout finishes. Input, audio, photo mode and the pause
 * menu are locked at the start and released only after the quick save and fade out.
 */
using System.Collections;
using Baking;
using Baking.Checkout;
using Baking.GUI.DaySummary;
using Baking.GUI.PhoneUI;
using CS.GUI;
using CS.GUI.ScreenUI;
using DarkTonic.MasterAudio;
using UnityEngine;
using WI;

public class BakingDayFlowManager : DayFlowManager
{
    public override void PrepareDay() => Game.CurrentGameService.Time.PrepareNextDay();

    public override void StartDay()
    {
      Game.CurrentGameService.Time.StartDay();
      this.OnDayStarted();
    }

    public override void EndDay()
    {
      // EndDay can be reached many times, for example on every clock tick past closing hour. The
      // DuringNextDayCoroutine flag makes later calls return until the coroutine clears it on its
      // last line.
      if (Game.AssetBundles.IsLoadingAnyAssetBundle || this.DuringNextDayCoroutine)
        return;
      this.DuringNextDayCoroutine = true;
      // The clock is stopped first so the time manager stops calling EndDay while the transition
      // runs.
      Game.CurrentGameService.Time.timeRunning = false;
      RecipesManager.Me.FinishDay();
      Game.Coroutines.StartCoroutine(this.NextDayCoroutine());
    }

    private IEnumerator NextDayCoroutine(System.Action onEnd = null)
    {
      this.OnStartDayEndingProcess();
      PhoneController.Me?.ToggleVisible(false);
      GUIKitchen.Me.BlockPauseMenu(true);
      LanleTix.Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.NoRefundDay);
      RecipesManager.Me.active = false;
      // A short real-time pause comes before clicks are disabled and the closing steps begin.
      yield return new WaitForSeconds(2f);
      Game.KitchenServices.KitchenInput.DisableClick();
      yield return Game.Coroutines.StartCoroutine(this.CloseBoxOfStuff());
      yield return Game.Coroutines.StartCoroutine(this.CompleteCurrentStrategy());
      yield return Game.Coroutines.StartCoroutine(this.LockPlayerStand());
      Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
      LanleTix.Singleton<PhotoModeEffects>.Me.BlockPhotomode = true;
      LanleTix.Singleton<ActionsManager>.Me.StandardActionsAreLocked = true;
      if (Game.KitchenServices.FracturedObjects.FracturedObjectsCount != 0)
        PlayerStats.Me.AchieveMilestone(PlayerStats.Milestones.DirtyKitchenAtEndDay);
      MasterAudio.MuteEverything();
      MusicManager.Me.InstantMute(MusicManager.MusicMode.Radio);
      yield return Game.Coroutines.StartCoroutine(this.FadeIn());
      // These processors run while the screen is faded, so changes to timers, devices and movables
      // happen out of sight before checkout.
      this.ProcessTimersAtEndOfDay();
      this.ProcessInfiniteProductsAtEndOfDay();
      this.ProcessSwitchesAtEndOfDay();
      this.ProcessMicrowavesAtEndOfDay();
      this.ProcessPhonesAtEndOfDay();
      this.ProcessPerksAtEndOfDay();
      this.ProcessPlayerMovableAtEndOfDay();
      yield return Game.Coroutines.StartCoroutine(this.ShowBakingCheckout());
      // Stats are processed after checkout, so anything checkout changed is already in place.
      this.ProcessPlayerStatsAfterCheckout();
      Resources.UnloadUnusedAssets();
      yield return Game.Coroutines.StartCoroutine(this.ShowDayEndSummary());
      // Order matters here. Daily stats are reset only after the summary has shown them.
      // PrepareDay must run before StartDay, which increments the day counter and restarts time.
      this.OnDayEnded();
      PlayerStats.Me.ResetDailyStats();
      this.PrepareDay();
      this.StartDay();
      onEnd?.Invoke();
      RecipesManager.Me.disallowRecipeTrigger = false;
      // The save happens after the new day is prepared and started, so the stored state is the
      // fresh day rather than the transition.
      Game.SaveLoadManager.QuickSave();
      yield return Game.Coroutines.StartCoroutine(this.FadeOut());
      Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
      MusicManager.Me.InstantUnmute(MusicManager.MusicMode.Radio);
      MasterAudio.UnmuteEverything();
      LanleTix.Singleton<PhotoModeEffects>.Me.BlockPhotomode = false;
      LanleTix.Singleton<ActionsManager>.Me.StandardActionsAreLocked = false;
      Game.KitchenServices.KitchenInput.EnableClick();
      RecipesManager.Me.active = true;
      ScreenGUI.Me?.RefreshOpened();
      GUIKitchen.Me.BlockPauseMenu(false);
      PhoneController.Me?.ToggleVisible(true);
      this.DuringNextDayCoroutine = false;
    }

    private void ProcessPlayerStatsAfterCheckout()
    {
      Game.Services.GetService<BakingService>().PlayerStats.ProcessBeforeDayEnd();
    }

    private IEnumerator ShowBakingCheckout(System.Action onEnd = null)
    {
      BakingCheckoutStand checkoutStand = Game.KitchenServices?.ObjectContainer?.GetObject<BakingCheckoutStand>();
      // With no checkout stand in the scene, this step ends at once and the flow moves on.
      if (checkoutStand != null)
      {
        try
        {
          checkoutStand.BeginCheckoutProcess(true, onEnd);
        }
        catch (System.Exception ex)
        {
          // An exception from BeginCheckoutProcess is logged and ends this step without waiting.
          // The day flow still continues to the summary.
          Debug.LogError("[" + ex.Message + "]\n[" + ex.StackTrace + "]");
          yield break;
        }
        // Polls once per frame until the stand reports it is finished.
        while (!checkoutStand.IsFinished)
          yield return null;
      }
    }

    private IEnumerator ShowDayEndSummary()
    {
      BakingDaySummaryView summary = Game.KitchenServices?.ObjectContainer?.GetObject<BakingDaySummaryView>();
      if (summary != null)
      {
        summary.OpenWindow();
        // The second argument is true only when no joystick is in use.
        Game.KitchenServices.KitchenInput.SetCursor(false, !Game.Input.JoystickControl);
        while (!summary.Ended)
          yield return null;
      }
    }
}
