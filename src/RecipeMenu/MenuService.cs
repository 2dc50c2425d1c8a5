/*
 * Holds the recipe menu flags and owns a lazily created MenuItemsManager. Initialize marks the
 * service ready, reports completion, subscribes analytics and registers for saving. Deinitialize
 * reverses this, sends the analytics summary and resets the flags, so the next access builds a
 * fresh manager. The service also holds intercom events back until menu picking ends.
 */
using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using Initialization;
using LanleTix;

namespace RecipeMenu
{
	public class MenuService : IInitializable, ISaveable
	{
		public bool wasAlreadyIntroduced;
		public bool IsTutorialFinished;

		public Queue<BaseCsimEvent> enqueuedIntercomMessages = new Queue<BaseCsimEvent>();
		public bool IsMenuEnabled { get; private set; } = true; // used for enabling or disabling the whole system

		private MenuItemsManager menuItemsManager;
		public MenuItemsManager MenuItemsManager
		{
			get
			{
				// The manager is created on first access, including the first access after
				// Deinitialize cleared it.
				if (menuItemsManager == null)
				{
					menuItemsManager = new MenuItemsManager();
					menuItemsManager.Initialize();
				}

				return menuItemsManager;
			}
			private set => menuItemsManager = value;
		}
		public bool Initialized { get; private set; }
		public bool IsMenuTutorialRequired => MenuItemsManager.IsRecipeThresholdReached && !wasAlreadyIntroduced;
		public bool IsMenuSelectionUnlocked => IsMenuEnabled && wasAlreadyIntroduced && MenuItemsManager.IsRecipeThresholdReached;

		#region Save

		public bool SaveInDefaultSave { get; }
		public int SavePriority { get; }

		public ISavePack SaveYourself()
		{
			return new MenuServiceSave().Set(this);
		}

		#endregion

		public void Initialize(System.Action initialized)
		{
			Initialized = true;
			// Completion is reported before analytics and save registration, with Initialized
			// already true.
			initialized?.Invoke();
			Singleton<AnalyticsManager>.Me.SubscribeRecipeMenuEvents();
			Game.SaveLoadManager.RegisterToSave(this);
		}

		public void Deinitialize()
		{
			// The getter never returns null, so this call always runs, even if that means creating
			// and registering a manager first.
			MenuItemsManager?.Deinitialize();

			if (Singleton<AnalyticsManager>.Me != null)
			{
				Singleton<AnalyticsManager>.Me.SendRecipeMenuInfoEvent();
				Singleton<AnalyticsManager>.Me.UnsubscribeRecipeMenuEvents();
			}
			else
			{
				UnityEngine.Debug.LogError("Analytics manager instance is null, stats wont be sent");
			}

			Game.SaveLoadManager.UnregisterFromSave(this);
			MenuItemsManager = null;
			wasAlreadyIntroduced = false;
			IsMenuEnabled = true;
			Initialized = false;
		}

		public void NotifyDayStarted(System.Action onDayStarted)
		{
			if (SkillSystem.TryGetPerkStatic(out ManagersTrust perk))
			{
				perk.ChangeUnlockability(IsMenuSelectionUnlocked);
			}

			MenuItemsManager.DayStarted(onDayStarted);
		}

		public void RequeueIntercomMessages()
		{
			Game.Coroutines.StartCoroutine(TryRequeueIntercomMessages());
		}

		private IEnumerator TryRequeueIntercomMessages()
		{
			// Waits one frame at a time while picking is unfinished and the contest flag is not
			// false.
			while (!MenuItemsManager.IsPickingMenuFinished && GUIKitchen.Me.BasicCustomMenu.isAttendingContest != false)
			{
				yield return null; // Wait for end of menu picking or for begin of contest if there is one.
			}

			// Custom wait to make sure it triggers after the deep click
			yield return new UnityEngine.WaitForSecondsRealtime(1f);

			if (enqueuedIntercomMessages == null || enqueuedIntercomMessages.Count == 0)
			{
				yield break;
			}

			BaseCsimEvent previousEvent = enqueuedIntercomMessages.Peek();

			// Moves exactly the count present at loop start into the events manager's ongoing
			// list.
			for (int i = enqueuedIntercomMessages.Count; i > 0; i--)
			{
				previousEvent = enqueuedIntercomMessages.Dequeue();
				Singleton<EventsManager>.Me._currentOngoingEvents.Add(previousEvent);
			}

			enqueuedIntercomMessages.Clear();
		}

		public void LoadSaveData(bool wasIntroduced, bool isMenuTutorialEnabled, bool isTutorialFinished)
		{
			wasAlreadyIntroduced = wasIntroduced;
			IsMenuEnabled = isMenuTutorialEnabled;
			IsTutorialFinished = isTutorialFinished;
		}

		public void ChangeMenuState(bool desiredState)
		{
			IsMenuEnabled = desiredState;
		}
	}
}
