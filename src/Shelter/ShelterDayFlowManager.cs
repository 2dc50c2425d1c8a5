/*
 * Runs the shelter day cycle. The Regular phase moves to RegularCleanup with a warning toast, and
 * the next call starts the end-of-day coroutine. That coroutine waits for any checkout, saves,
 * locks gameplay behind a fade and shows the summary. It then either enters the endgame scene or
 * rolls into the next day, saves again and unlocks. DuringNextDayCoroutine blocks re-entry into
 * EndDay, and ShelterTimeManager stops advancing while it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using CS.GUI;
using CS.GUI.ScreenUI;
using Shelter.GUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using WI;

namespace Shelter
{
	public class ShelterDayFlowManager : DayFlowManager
	{
		/// <summary>
		/// Receives the slotted dish summaries after their effects are applied and achievement
		/// counts are updated.
		/// </summary>
		public Action<List<CheckoutDishSummary>> onScoreCalculation;
        /// <summary>
        /// Raised with true before the summary UI runs and with false after it finishes.
        /// </summary>
        public Action<bool> DaySummaryEvent;
        public ShelterDayPhase CurrentPhase { get; private set; }
        public ShelterEvent shelterEvent { get; set; }

        public override void PrepareDay()
		{
			// The phase returns to Regular before the time manager resets the day clock.
			SetDayPhase(ShelterDayPhase.Regular);
			Game.CurrentShelterGameService.Farm.OnNewDay();
			Game.CurrentGameService.Time.PrepareNextDay();
		}
        public override void StartDay()
		{
			OnDayStarted();
			Game.CurrentGameService.Time.StartDay();
			// The analytics event is created once and reused across days. Deinitialize clears it.
			if (shelterEvent == null)
			{
				shelterEvent = AnalyticsEvent.Create<ShelterEvent>();
            }
		}
        public void NextDayPhase()
		{
			// The first call from Regular only enters cleanup. Any call from another phase ends
			// the day.
			if (CurrentPhase == ShelterDayPhase.Regular)
			{
				SetDayPhase(ShelterDayPhase.RegularCleanup);
				LanleTix.TemporalSingleton<GUIMainMessageToastsController>.Me.DisplayToast(Configuration.ShelterMainMessageToastsConfigurationNode.ToastTypes.EndOfDayApproaching);
			}
			else
			{
				EndDay();
			}
		}
		public override void EndDay()
		{
			if (DuringNextDayCoroutine) return;

            LanleTix.TemporalSingleton<GUIShelter>.Me.ProductNotifications.ClearNotifications();
			Game.Coroutines.StartCoroutine(EndWorkDayCoroutine());
		}

		public void ApplySaveData(ShelterDayPhase phase)
		{
			SetDayPhase(phase);
		}

		private IEnumerator EndWorkDayCoroutine()
		{
			// This is set first so the time manager freezes and further EndDay calls are ignored.
			DuringNextDayCoroutine = true;
			var checkout = LanleTix.TemporalSingleton<GUIShelter>.Me.Checkout;
			// With the checkout open, the coroutine waits for that checkout and for every moving
			// object to settle before saving.
			if (checkout.IsActive)
			{
				var context = checkout.ActiveContext;
				ShelterCheckoutSpawnPoint checkoutPoint = context.checkoutPoint;
				while (checkoutPoint.IsDuringCheckout)
				{
					yield return null;
				}
				while (LanleTix.Singleton<ActionsManager>.Me.SomethingIsMoving)
				{
					yield return null;
				}
			}
            // A failed save is only logged, and the day-end flow continues.
            try
            {
                Game.SaveLoadManager.QuickSave();
            }
            catch (Exception e)
            {
                Debug.LogError("Save at end of day was not performed due to error.\n" + e.StackTrace);
            }
            OnStartDayEndingProcess();

            yield return LockGameplay();

            GUIKitchen.Me.money.HideInstant();

			yield return ShowDayEndSummary();

			yield return FadeIn();

			// The endgame path disables saving and skips the day rollover, the second save, the
			// item cleanup and the day-start screen. HandleEndgameBegin clears
			// DuringNextDayCoroutine itself.
			if (Game.CurrentShelterGameService.Lore.EndgameUnlocked)
			{
                Game.SaveLoadManager.DisableSaving();
				yield return HandleEndgameBegin();
				yield return FadeOut();
				yield break;
			}

			Game.CurrentShelterGameService.CheckoutService.ClearCheckoutPoints();

			// The next day is prepared and started while the screen is still faded.
			ProcessEndDay();

			// wait for textures to be loaded
			yield return null;
			var controller = Game.CurrentShelterGameService.EnvironmentSceneService.CurrentEnvironmentSceneData.SceneMipMapsController;
			while (!controller.AreRequestedTexturesMipMapsLoaded())
            {
                yield return null;
            }

            // This second save stores the state of the newly started day.
            try
			{
                Game.SaveLoadManager.QuickSave();
			}
			catch (Exception e)
			{
				Debug.LogError("Save at end of day was not performed due to error.\n" + e.StackTrace);
			}

			yield return Game.Coroutines.StartCoroutine(LanleTix.TemporalSingleton<ItemsCleanup>.Me.DestroyItemsOutsideOfBounds());

			// The condition reduces to skipping the fade only when the tutorial is active and the
			// incremented day is 2. In every other case the screen fades back.
			if (!Game.CurrentShelterGameService.Tutorial.IsActive || Game.CurrentShelterGameService.Tutorial.IsActive && Game.CurrentShelterGameService.ShelterTimeManager.CurrentDay != 2)
			{
                yield return FadeOut();
			}

			yield return UnlockGameplay();

			LanleTix.TemporalSingleton<GUIShelter>.Me.DayStart.Show();
			// The flag is cleared only after the day-start screen is shown.
			DuringNextDayCoroutine = false;
		}
		void ProcessEndDay()
		{
			LanleTix.Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.NoRefundDay);

			// At the end of a day, unless the kitchen is clean, player doesn't get this achievement for that day.
			if (Game.KitchenServices.FracturedObjects.FracturedObjectsCount != 0)
				PlayerStats.Me.AchieveMilestone(PlayerStats.Milestones.DirtyKitchenAtEndDay);

			// The per-object end-of-day steps run before OnDayEnded, the daily stat reset and the
			// analytics send.
			ProcessTimersAtEndOfDay();
			ProcessInfiniteProductsAtEndOfDay();
			ProcessSwitchesAtEndOfDay();
			ProcessMicrowavesAtEndOfDay();
			ProcessPhonesAtEndOfDay();
			ProcessPerksAtEndOfDay();
			ProcessPlayerMovableAtEndOfDay();

			Resources.UnloadUnusedAssets();

			OnDayEnded();
			PlayerStats.Me.ResetDailyStats();
			ProcessAnalytics();

			// Analytics for the finished day are sent before StartDay, which reuses the same event
			// object.
			PrepareDay();

			StartDay();

			// The counter rises after StartDay, so code in StartDay still sees the previous day
			// number.
			Game.CurrentShelterGameService.ShelterTimeManager.CurrentDay++;
            LanleTix.TemporalSingleton<RecipesManager>.Me.disallowRecipeTrigger = false;
        }

        private IEnumerator LockGameplay()
        {
            // Input and recipes are disabled first, then the current strategy completes and the
            // player stand locks. Movement, photo mode and actions are blocked and time pauses
            // only after the fade.
            GUIKitchen.Me.BlockPauseMenu(true);
            LanleTix.TemporalSingleton<RecipesManager>.Me.active = false;
            Game.KitchenServices.KitchenInput.DisableClick();
            yield return CompleteCurrentStrategy();
            yield return LockPlayerStand();

            yield return Game.Coroutines.StartCoroutine(FadeOut());

            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
            LanleTix.Singleton<PhotoModeEffects>.Me.BlockPhotomode = true;
            LanleTix.Singleton<ActionsManager>.Me.StandardActionsAreLocked = true;
            LanleTix.Singleton<GameManager>.Me.PauseTime();
        }
    
        private IEnumerator UnlockGameplay()
        {
            // This reverses LockGameplay, also unmutes music and all audio, and finishes in the
            // same frame.
            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
            MusicManager.Me.InstantUnmute(MusicManager.MusicMode.Radio);
            DarkTonic.MasterAudio.MasterAudio.UnmuteEverything();
            LanleTix.Singleton<PhotoModeEffects>.Me.BlockPhotomode = false;
            LanleTix.Singleton<ActionsManager>.Me.StandardActionsAreLocked = false;
            Game.KitchenServices.KitchenInput.EnableClick();
            LanleTix.TemporalSingleton<RecipesManager>.Me.active = true;
            ScreenGUI.Me?.RefreshOpened();
            GUIKitchen.Me.BlockPauseMenu(false);
            LanleTix.Singleton<GameManager>.Me.UnpauseTime();

            yield break;
        }
    
        private IEnumerator ShowDayEndSummary()
        {
	        // Dish effects and faction updates are applied before sale counts are recorded and
	        // listeners are notified.
	        var dishes = Game.CurrentShelterGameService.CheckoutService.CalculateSlottedDishSummaries();
	        Game.CurrentShelterGameService.CheckoutService.ApplyCheckoutDishesEffects(dishes);
            Game.CurrentShelterGameService.FactionsService.UpdateAtEndOfDay();

            foreach (var dish in dishes)
            {
	            Game.CurrentShelterGameService.AchievementsService.UpdateSoldDishesCount(dish.Recipe.ID);
	            Game.CurrentShelterGameService.AchievementsService.UpdateSoldSkewerDishesCount(dish.CheckoutContainer);
			}
			onScoreCalculation?.Invoke(dishes);

			var daySummary = LanleTix.TemporalSingleton<GUIShelter>.Me.DaySummary;
			// Without a summary UI, DaySummaryEvent is not raised.
			if (daySummary != null)
			{
                DaySummaryEvent?.Invoke(true);
				yield return daySummary.StartSummary();
                DaySummaryEvent?.Invoke(false);
			}
		}

		void SetDayPhase(ShelterDayPhase phase)
		{
			CurrentPhase = phase;
		}

		private void ProcessAnalytics()
		{
            shelterEvent.Send(AnalyticsEventType.UnityAnalytics);
        }

		private IEnumerator HandleEndgameBegin()
		{
			// Gameplay is unlocked before the endgame scene loads.
			yield return UnlockGameplay();

			// Endgame matches neither phase checked in ShelterTimeManager.UpdateDayTime, so the
			// clock no longer triggers phase changes.
			SetDayPhase(ShelterDayPhase.Endgame);
			Game.SceneLoader.LoadScene(Game.Configurations.Shelter.Common.EndgameSceneName, null, LoadSceneMode.Additive);
            // The scene loads additively and is polled once per frame until it finishes.
            while (Game.SceneLoader.IsLoadingScene)
            {
                yield return null;
            }

            Game.CurrentShelterGameService.EnvironmentSceneService.UpdateEnvironment();

            // Any held item is thrown before the player is teleported.
            if (Player.Me.ActiveMovable != null)
            {
                LanleTix.Singleton<ActionsManager>.Me.Throw(Player.Me.ActiveMovable);
            }

            EndgamePlayerTeleportSetup teleportSetup = UnityEngine.Object.FindObjectOfType<EndgamePlayerTeleportSetup>();
			if (teleportSetup != null)
			{
				Player.Me.transform.position = teleportSetup.TeleportPosition;
				Player.Me.transform.rotation = teleportSetup.TeleportRotation;
				// Mouse look is reinitialized so it starts from the new rotation.
				Player.Me.m_MouseLook.Init(Player.Me.transform, Player.Me.transform);
			}

            DuringNextDayCoroutine = false;
		}
		public override void Deinitialize()
		{
			base.Deinitialize();
            shelterEvent?.Deintialize();
			shelterEvent = null;
		}

		protected override void ProcessPlayerMovableAtEndOfDay()
		{
			base.ProcessPlayerMovableAtEndOfDay();

			// Only a held Rifle gets extra handling. The current weapon is re-equipped, and the
			// rifle is made non-kinematic. Three frames later its position is reset and it is made
			// kinematic again.
			if (Player.Me.ActiveMovable != null)
			{
				var rifle = Player.Me.ActiveMovable as Rifle;
				if (rifle == null)
				{
					return;
				}
				Game.CurrentShelterGameService.WeaponManager.onEquipWeapon.Invoke(Game.CurrentShelterGameService.WeaponManager.CurrentWeapon);
				rifle.Rigidbody.isKinematic = false;
				Game.Coroutines.StartWaitForFrames(3, () =>
				{
					rifle.ResetPosition();
					rifle.Rigidbody.isKinematic = true;
				});
            }
        }
	}
}
