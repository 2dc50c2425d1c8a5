/*
 * Tracks one tutorial action and records it as completed in the shelter service's global tutorial
 * data. Hooking events is deferred: Start subscribes to the game manager's scene-load-complete
 * event, and when that fires the virtual AttachToEvents hooks the pick-up and player hand spawn
 * point events. The tracker then removes itself from the load event. Subclasses override the
 * attach/detach pair or the empty handler hooks, and call CompleteTutorial when their condition
 * holds. CompleteTutorial then runs the abstract HandleComplete at most once per tutorial id.
 */
namespace Shelter.Tutorial
{
	using System.Collections.Generic;
	using UnityEngine;

	public abstract class BaseShelterTutorialTracker : MonoBehaviour
	{
		[SerializeField]
		private string tutorialId;

		[SerializeField]
		private bool shouldBeActiveIfTutorialCompleted = true;

		[SerializeField]
		private List<DayFiveMode> supportedMode = new List<DayFiveMode> {DayFiveMode.Day5};

		/// <summary>
		/// Starts false, so CompleteTutorial does nothing until SetActive(true) is called from
		/// outside this class.
		/// </summary>
		private bool active;

		public bool ShouldBeActiveIfTutorialCompleted => this.shouldBeActiveIfTutorialCompleted;

		public IReadOnlyList<DayFiveMode> SupportedMode => this.supportedMode;

		protected virtual void Start()
		{
			// Attaching waits until scene loading completes rather than happening in Start itself.
			LanleTix.Singleton<GameManager>.Me.OnLoadSceneComplete += this.MeOnOnLoadSceneComplete;
		}

		private void MeOnOnLoadSceneComplete()
		{
			this.AttachToEvents();

			// Unsubscribing inside the handler makes the attach happen on the first load-complete
			// event only.
			LanleTix.Singleton<GameManager>.Me.OnLoadSceneComplete -= this.MeOnOnLoadSceneComplete;
		}

		protected virtual void OnDestroy()
		{
			// Also runs if the load event never fired; removing a handler that was never added to
			// a C# event has no effect.
			this.DetachFromEvents();
		}

		protected virtual void AttachToEvents()
		{
			ActionsManager.OnPickUp += this.HandleOnPickUp;

			// If the player or its hand spawn point is missing at attach time, only the pick-up
			// hook is registered.
			if (Player.Me != null && Player.Me.HandSpawnPoint != null)
			{
				Player.Me.HandSpawnPoint.MovableRegistered += this.HandleOnPlayerHandSpawnPointMovableRegistered;
				Player.Me.HandSpawnPoint.MovableUnregistered += this.HandleOnPlayerHandSpawnPointMovableUnregistered;
				Player.Me.HandSpawnPoint.OnChangePlayerHandMovable += this.HandleOnChangePlayerHandMovable;
			}
		}

		protected virtual void DetachFromEvents()
		{
			ActionsManager.OnPickUp -= this.HandleOnPickUp;

			if (Player.Me != null && Player.Me.HandSpawnPoint != null)
			{
				Player.Me.HandSpawnPoint.MovableRegistered -= this.HandleOnPlayerHandSpawnPointMovableRegistered;
				Player.Me.HandSpawnPoint.MovableUnregistered -= this.HandleOnPlayerHandSpawnPointMovableUnregistered;
				Player.Me.HandSpawnPoint.OnChangePlayerHandMovable -= this.HandleOnChangePlayerHandMovable;
			}
		}

		protected virtual void HandleOnPickUp(IMovable movable) { }

		protected virtual void HandleOnPlayerHandSpawnPointMovableRegistered(IMovable movable) { }

		protected virtual void HandleOnPlayerHandSpawnPointMovableUnregistered(IMovable movable) { }

		protected virtual void HandleOnChangePlayerHandMovable(IMovable movable, bool state) { }

		public void SetActive(bool active)
		{
			this.active = active;
		}

		protected void CompleteTutorial()
		{
			if (this.active == false)
				return;

			if (!Game.Services.TryGetService<ShelterService>(out var shelterService))
				return;

			if (!this.supportedMode.Contains(shelterService.Tutorial.DayFiveController.Mode))
				return;

			// Creates the entry on first completion so that FindDataForTutorial below has a record
			// to return.
			if (!shelterService.Tutorial.GlobalData.HasDataForTutorial(this.tutorialId))
			{
				shelterService.Tutorial.GlobalData.AddDataForTutorial(this.tutorialId);
			}

			var tutorialData = shelterService.Tutorial.GlobalData.FindDataForTutorial(this.tutorialId);
			// The Completed check makes repeated calls harmless: HandleComplete runs once per
			// tutorial id until the data is cleared.
			if (!tutorialData.Completed)
			{
				tutorialData.SetAsCompleted();
				this.HandleComplete();
			}
		}

		protected abstract void HandleComplete();

		/// <summary>
		/// Editor context-menu action that clears the data of every tutorial, not only this
		/// tracker's tutorialId.
		/// </summary>
		[ContextMenu("ClearAllTutorialsCompletedAndShowed")]
		private void ClearAllTutorialsCompleted()
		{
			Game.CurrentShelterGameService.Tutorial.GlobalData.ClearAll();
		}
	}
}
