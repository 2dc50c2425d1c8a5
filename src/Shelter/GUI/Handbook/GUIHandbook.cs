/*
 * Runs the in-game handbook window: it opens and closes it on a toggle input, plays the show and
 * hide animations and sounds, and moves between views. Awake sets the static Me, disables views
 * excluded in sandbox mode, picks a starting view and has the pages controller build pages for
 * every view. OnEnable subscribes to the view buttons, the page-turn events and the day flow
 * manager, and OnDisable removes the same handlers. Two lists, locked and disabled, decide which
 * views can be reached by SwitchView and by the previous and next page searches. A pinned recipe
 * is unpinned when the day starts ending and pinned again when the next day starts, unless a
 * tutorial is active.
 */
namespace Shelter.GUI.Handbook
{
	using CS.GUI;
	using DarkTonic.MasterAudio;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	public class GUIHandbook : GUIGenericWindow
	{
		#region Serialized Fields

		[SerializeField]
		private GameObject showHintGameObject;

		[SerializeField]
		private GameObject hideHintGameObject;

		[SerializeField]
		private GUIHandbookAnimations handbookAnimations;

		[SerializeField]
		private GUIHandbookPagesController handbookPagesController;

		[SerializeField]
		private GUIPinnedRecipeView pinnedRecipeView;

		[SerializeField]
		private List<GUIHandbookViewBase> viewsCollection;

		[SerializeField]
		private List<GUIHandbookViewButton> viewButtonsCollection;

		/// <summary>
		/// These views become unreachable only in sandbox mode, and their buttons are deactivated
		/// during Awake.
		/// </summary>
		[SerializeField]
		private List<GUIHandbookViewBase> sandboxDisabledViews;

		[Header("Sounds")]
		[SerializeField]
		private string handbookOpenSound;

		[SerializeField]
		private float handbookOpenSoundDelay;

		[SerializeField]
		private string handbookCloseSound;

		[SerializeField]
		private float handbookCloseSoundDelay;

		[SerializeField]
		private string handbookPageRightSound;

		[SerializeField]
		private float handbookPageRightSoundDelay;

		[SerializeField]
		private string handbookPageLeftSound;

		[SerializeField]
		private float handbookPageLeftSoundDelay;

		[SerializeField]
		private string handbookPinSound;

		[SerializeField]
		private float handbookPinSoundDelay;

		#endregion

		#region Private Fields

		/// <summary>
		/// LockHandbookView appends with AddRange and never checks for duplicates, so a view can
		/// appear here more than once; RemoveAll in UnlockHandbookView clears every copy.
		/// </summary>
		private List<GUIHandbookViewBase> lockedHandbookViews = new List<GUIHandbookViewBase>();
		private List<GUIHandbookViewBase> disabledHandbookViews = new List<GUIHandbookViewBase>();

		/// <summary>
		/// Holds the recipe that was pinned when the day-ending process began, so it can be pinned
		/// again on DayStarted; null means there is nothing to restore.
		/// </summary>
		private Recipe unpinnedRecipeForDayEnd;

		#endregion

		#region Properties

		/// <summary>
		/// Assigned in Awake, so the instance that awoke last is the one stored here.
		/// </summary>
		public static GUIHandbook Me { get; private set; }

		public GUIHandbookViewBase CurrentView { get; private set; }

		public GUIHandbookViewBase LastView { get; private set; }

		public Recipe PinnedRecipe { get; private set; }

		/// <inheritdoc/>
		protected override bool ShouldHideCursorForJoystick => true;

		#endregion

		#region Events

		public event Action<Recipe> RecipePinned;

		public event Action RecipeUnpinned;

		public event Action ViewChanged;

		#endregion

		#region Methods

		/// <summary>
		/// Runs after Awake has already built the pages, and initializes every view, including
		/// disabled ones.
		/// </summary>
		private void Start()
		{
			foreach (var handbookView in viewsCollection)
			{
				handbookView.Initialize();
			}
		}

		/// <summary>
		/// Does nothing while photo mode is on; after the base call, the rest runs only if
		/// CanBeShown.
		/// </summary>
		public override void OpenWindow()
		{
			if (PhotoModeEffects.Me.PhotoModeEnabled)
			{
				return;
			}

			base.OpenWindow();

			if (!CanBeShown)
			{
				return;
			}

			CanvasGroup.blocksRaycasts = true;
			GUIKitchen.Me.hoverWindow.HideImmediate();

			// Keeps this window in the shared activeWindows list at most once, because Update and
			// HideWindow work on membership of that list.
			if (!GUIGenericWindow.activeWindows.Contains(this))
			{
				activeWindows.Add(this);
			}

			// The hint objects follow IsActive as it stands after base.OpenWindow.
			showHintGameObject.SetActive(!this.IsActive);
			hideHintGameObject.SetActive(this.IsActive);

			// Stopping the sound first keeps a quick reopen from layering two copies of the open
			// sound.
			MasterAudio.StopAllOfSound(this.handbookOpenSound);
			MasterAudio.PlaySoundAndForget(this.handbookOpenSound, 1f, null, this.handbookOpenSoundDelay);

			this.handbookAnimations.PlayShowHandbook(null);

			// Views disabled for sandbox skip HandbookBeforeOpen, but locked views still receive
			// it.
			foreach (var handbookView in viewsCollection)
			{
				if (!this.IsHandbookViewDisabled(handbookView))
				{
					handbookView.HandbookBeforeOpen();
				}
			}

			this.handbookPagesController.UpdatePageContentsVisibility();

			UpdateViewButtonsSelectedState();

			OnWindowOpened();
		}

		/// <summary>
		/// Raycasts are blocked at once so clicks cannot land during the hide animation; everything
		/// else waits for the animation's completion callback.
		/// </summary>
		public override void CloseWindow()
		{
			if (!this.IsActive)
			{
				return;
			}

			CanvasGroup.blocksRaycasts = false;

			MasterAudio.PlaySoundAndForget(this.handbookCloseSound, 1f, null, this.handbookCloseSoundDelay);

			this.handbookAnimations.PlayHideHandbook(() =>
			{
				this.HideWindow();

				// Every view gets HandbookAfterClose, including disabled ones.
				viewsCollection.ForEach(x => x.HandbookAfterClose());
				
				handbookPagesController.HidePages();

				showHintGameObject.SetActive(!this.IsActive);
				hideHintGameObject.SetActive(this.IsActive);

				OnWindowClosed();
			});
		}

		/// <summary>
		/// Removes the window from the shared active list and refreshes the cursor; the close
		/// callback then reads IsActive to set the hint objects.
		/// </summary>
		public override void HideWindow()
		{
			activeWindows.Remove(this);
			CheckCursor(false);
		}

		/// <summary>
		/// Pins recipe and shows it inside handbook.
		/// </summary>
		/// <param name="recipe">Recipe to pin inside handbook.</param>
		public void PinRecipe(Recipe recipe)
		{
			// Replaces any earlier pin directly, which rebuilds the pinned view and restarts the
			// show tween.
			this.PinnedRecipe = recipe;

			MasterAudio.StopAllOfSound(this.handbookPinSound);
			MasterAudio.PlaySoundAndForget(this.handbookPinSound, 1f, null, this.handbookPinSoundDelay);

			this.pinnedRecipeView.SetupForRecipe(recipe);
			this.handbookAnimations.PlayShowPinnedRecipe(null);

			this.RecipePinned?.Invoke(recipe);
		}

		/// <summary> Removes pin from the currently pinned recipe. </summary>
		public void UnpinRecipe()
		{
			this.PinnedRecipe = null;

			MasterAudio.StopAllOfSound(this.handbookPinSound);
			MasterAudio.PlaySoundAndForget(this.handbookPinSound, 1f, null, this.handbookPinSoundDelay);

			this.handbookAnimations.PlayHidePinnedRecipe(null);

			this.RecipeUnpinned?.Invoke();
		}

		/// <summary>
		/// With includeDerivedTypes true, matching uses "is T", so locking a base view type locks
		/// every view derived from it; with false, only views whose runtime type is exactly T
		/// match. Afterwards the button states are refreshed and, if the current view is now
		/// locked, another view is chosen.
		/// </summary>
		public void LockHandbookView<T>(bool includeDerivedTypes = true) where T : GUIHandbookViewBase
		{
			if (includeDerivedTypes)
			{
				lockedHandbookViews.AddRange(viewsCollection.FindAll(x => x is T));
			}
			else
			{
				lockedHandbookViews.AddRange(viewsCollection.FindAll(x => x.GetType() == typeof(T)));
			}

			UpdateStateRegardingLockedViews();
		}

		/// <summary>
		/// Refreshes the lock state of the buttons the same way UpdateStateRegardingLockedViews
		/// does, but leaves the current view unchanged.
		/// </summary>
		public void UnlockHandbookView<T>(bool includeDerivedTypes = true) where T : GUIHandbookViewBase
		{
			if (includeDerivedTypes)
			{
				lockedHandbookViews.RemoveAll(x => x is T);
			}
			else
			{
				lockedHandbookViews.RemoveAll(x => x.GetType() == typeof(T));
			}

			foreach (var viewButton in viewButtonsCollection)
			{
				if (lockedHandbookViews.Contains(viewButton.TargetHandbookView))
				{
					viewButton.SetLocked(true);
				}
				else
				{
					viewButton.SetLocked(false);
				}
			}
		}

		private void PinRecipeForDayStart()
		{
			// During a tutorial the stored recipe is cleared, so it is dropped and not just put
			// off to a later day.
			if (Game.CurrentShelterGameService?.Tutorial?.IsActive == true)
			{
				// Tutorial doesn't need nor want the recipes to be pinned 
				this.unpinnedRecipeForDayEnd = null;
			}

			if (this.unpinnedRecipeForDayEnd != null)
			{
				this.PinRecipe(this.unpinnedRecipeForDayEnd);
				this.unpinnedRecipeForDayEnd = null;
			}
		}

		/// <summary>
		/// Stores whatever is pinned, which may be null, before unpinning; UnpinRecipe plays the
		/// pin sound and the hide tween even when nothing was pinned.
		/// </summary>
		private void UnpinForDayEnd()
		{
			this.unpinnedRecipeForDayEnd = this.PinnedRecipe;

			this.UnpinRecipe();
		}

		protected virtual void Awake()
		{
			Me = this;

			LastView = null;

			// Must run before GetFirstAvailableViewToOpen so a sandbox-disabled view is never
			// picked as the starting view.
			UpdateViewsBySandboxState();

			this.CurrentView = GetFirstAvailableViewToOpen();

			if (CurrentView != null)
			{
				this.CurrentView.BecameActiveView();
			}

			// Puts the handbook straight into its hidden pose before any input can open it.
			this.handbookAnimations.HideHandbookImmediate();
			this.handbookAnimations.HidePinnedRecipeImmediate();
			// The pages must exist before ShowViewPageImmediate can show the page for the starting
			// view.
			this.handbookPagesController.CreatePages(this.viewsCollection);
			this.handbookPagesController.ShowViewPageImmediate(this.CurrentView);

			CanvasGroup.blocksRaycasts = false;

			UpdateViewButtonsSelectedState();
		}

		public void PlayShowHints()
		{
			this.handbookAnimations.PlayShowHints();
		}

		public void PlayHideHints()
		{
			handbookAnimations.PlayHideHints();
		}

		public void ShowHintsImmediate()
		{
			this.handbookAnimations.ShowHintsImmediate();
		}

		public void HideHintsImmediate()
		{
			this.handbookAnimations.HideHintsImmediate();
		}

		protected virtual void OnEnable()
		{
			foreach (var viewButton in this.viewButtonsCollection)
			{
				viewButton.Clicked += ViewButtonClicked;
			}

			// This starts a fresh pause watcher on each enable; StopAllCoroutines in OnDisable
			// ends it.
			StartCoroutine(HandleGamePausing());

			Game.CurrentShelterGameService.ShelterDayFlowManager.StartDayEndingProcess += UnpinForDayEnd;
			Game.CurrentShelterGameService.ShelterDayFlowManager.DayStarted += PinRecipeForDayStart;

			this.handbookPagesController.TurnPageLeft += PlayTurnPageLeftSound;
			this.handbookPagesController.TurnPageRight += PlayTurnPageRightSound;
		}

		protected virtual void OnDisable()
		{
			foreach (var viewButton in this.viewButtonsCollection)
			{
				viewButton.Clicked -= ViewButtonClicked;
			}

			this.StopAllCoroutines();

			Game.CurrentShelterGameService.ShelterDayFlowManager.StartDayEndingProcess -= UnpinForDayEnd;
			Game.CurrentShelterGameService.ShelterDayFlowManager.DayStarted -= PinRecipeForDayStart;

			this.handbookPagesController.TurnPageLeft -= PlayTurnPageLeftSound;
			this.handbookPagesController.TurnPageRight -= PlayTurnPageRightSound;
		}

		/// <summary>
		/// Cursor handling and the active view's HandleUpdate run only while the window is in
		/// activeWindows, but HandleInput runs every frame so the toggle can open a closed
		/// handbook.
		/// </summary>
		protected virtual void Update()
		{
			if (GUIGenericWindow.activeWindows.Contains(this))
			{
				CheckCursor(ShouldHideCursorForJoystick);

				foreach (var handbookView in viewsCollection)
				{
					if (handbookView.IsActiveView)
					{
						handbookView.HandleUpdate();
					}
				}
			}

			this.HandleInput();
		}

		/// <summary>
		/// Hides both hints while the game is paused, sets them back to match IsActive once it
		/// resumes, then starts a new copy of itself to wait for the next pause.
		/// </summary>
		private IEnumerator HandleGamePausing()
		{
			yield return new WaitUntil(() => GameManager.Paused);

			showHintGameObject.SetActive(false);
			hideHintGameObject.SetActive(false);

			yield return new WaitUntil(() => !GameManager.Paused);

			showHintGameObject.SetActive(!IsActive);
			hideHintGameObject.SetActive(IsActive);

			StartCoroutine(HandleGamePausing());
		}

		private void HandleInput()
		{
			// Runs every frame before the early return, so the pinned recipe view is hidden during
			// photo mode even when input is ignored.
			pinnedRecipeView.gameObject.SetActive(!PhotoModeEffects.Me.PhotoModeEnabled);

			// Because && binds tighter than ||, input is ignored when this window is closed and
			// another window is active, or whenever a show/hide animation is running.
			if (!this.IsActive && AnyWindowActive || this.handbookAnimations.AnyAnimationInProgress)
			{
				return;
			}

			if (Game.Input.ShelterHandbookToggle.GetButtonUp(false, string.Empty))
			{
				if (!this.IsActive)
				{
					OpenWindow();
				}
				else
				{
					CloseWindow();
				}
			}

			// Page keys are not read while the current view is taking keyboard input, so they
			// cannot switch views then.
			if (!CurrentView.IsUsingKeyboardInput)
			{
				if (Game.Input.ShelterHandbookPreviousPage.GetButtonDown(false, string.Empty))
				{
					SwitchToPreviousView();
				}
				else if (Game.Input.ShelterHandbookNextPage.GetButtonDown(false, string.Empty))
				{
					SwitchToNextView();
				}
			}

			// Back or close shuts the handbook unless the current view handles the joystick back
			// input itself.
			if (!CurrentView.IsUsingJoystickBackInput && ShelterInputUtils.BackOrClose())
			{
				CloseWindow();
			}
		}

		/// <summary>
		/// Scans left from the current index and picks the first view that is neither locked nor
		/// disabled; if none is found, nothing happens. With views [A, B, C], current C and B
		/// locked, it switches to A.
		/// </summary>
		private void SwitchToPreviousView()
		{
			if (!this.IsActive)
			{
				return;
			}

			int currentViewIndex = viewsCollection.IndexOf(CurrentView);
			for (int i = currentViewIndex - 1; i > -1; i--)
			{
				// Search for first not locked and not disabled view on the left.
				if (!IsHandbookViewLocked(viewsCollection[i]) && !IsHandbookViewDisabled(viewsCollection[i]))
				{
					SwitchView(viewsCollection[i]);
					break;
				}
			}
		}

		private void SwitchToNextView()
		{
			if (!this.IsActive)
			{
				return;
			}

			// If CurrentView is not in the list, IndexOf gives -1 and the scan starts at index 0.
			int currentViewIndex = viewsCollection.IndexOf(CurrentView);
			for (int i = currentViewIndex + 1; i < viewsCollection.Count; i++)
			{
				// Search for first not locked and not disabled view on the right.
				if (!IsHandbookViewLocked(viewsCollection[i]) && !IsHandbookViewDisabled(viewsCollection[i]))
				{
					SwitchView(viewsCollection[i]);
					break;
				}
			}
		}

		private void PlayTurnPageLeftSound()
		{
			MasterAudio.StopAllOfSound(handbookPageLeftSound);
			MasterAudio.PlaySoundAndForget(handbookPageLeftSound, 1f, null, handbookPageLeftSoundDelay);
		}

		private void PlayTurnPageRightSound()
		{
			MasterAudio.StopAllOfSound(handbookPageRightSound);
			MasterAudio.PlaySoundAndForget(handbookPageRightSound, 1f, null, handbookPageRightSoundDelay);
		}

		private void ViewButtonClicked(GUIHandbookViewButton viewButton)
		{
			SwitchView(viewButton.TargetHandbookView);
		}

		/// <summary>
		/// Ignores a null view, the current view, and any locked or disabled view. The old view is
		/// deactivated before the new one is activated, and then the pages, the button highlights
		/// and ViewChanged follow.
		/// </summary>
		public void SwitchView(GUIHandbookViewBase newView)
		{
			if (newView != null && newView != this.CurrentView && !IsHandbookViewLocked(newView) && !IsHandbookViewDisabled(newView))
			{
				if (CurrentView != null)
				{
					CurrentView.BecameInactiveView();
				}
				
				this.CurrentView = newView;
				this.CurrentView.BecameActiveView();

				this.handbookPagesController.ShowViewPages(this.CurrentView);
				UpdateViewButtonsSelectedState();

				this.ViewChanged?.Invoke();
			}
		}

		private void UpdateViewButtonsSelectedState()
		{
			foreach (var viewButton in viewButtonsCollection)
			{
				if (viewButton.TargetHandbookView == this.CurrentView)
				{
					viewButton.SetSelected();
				}
				else
				{
					viewButton.SetDeselected();
				}
			}
		}

		/// <summary>
		/// Returns the first view in list order that is assignable to T, including subclasses, or
		/// null.
		/// </summary>
		public T GetView<T>() where T : GUIHandbookViewBase
		{
			GUIHandbookViewBase viewBase = viewsCollection.Find(viewEntry => viewEntry is T);
			if (viewBase != null)
			{
				return viewBase as T;
			}

			return null;
		}

		private bool IsHandbookViewLocked(GUIHandbookViewBase view)
		{
			return lockedHandbookViews.Contains(view);
		}

		private bool IsHandbookViewDisabled(GUIHandbookViewBase view)
		{
			return disabledHandbookViews.Contains(view);
		}

		/// <summary>
		/// The Contains check stops duplicate entries if this runs more than once; a view with no
		/// matching button is still disabled.
		/// </summary>
		private void UpdateViewsBySandboxState()
		{
			if (!GameManager.Me.IsSandboxMode)
			{
				return;
			}

			foreach (var viewToDisable in sandboxDisabledViews)
			{
				var viewButton = viewButtonsCollection.Find(x => x.TargetHandbookView == viewToDisable);
				if (viewButton != null)
				{
					viewButton.gameObject.SetActive(false);
				}

				if (!disabledHandbookViews.Contains(viewToDisable))
				{
					disabledHandbookViews.Add(viewToDisable);
				}
			}
		}

		/// <summary>
		/// If the current view is now locked, the first unlocked view in list order is chosen; if
		/// every view is locked, Find returns null and SwitchView ignores it.
		/// </summary>
		private void UpdateStateRegardingLockedViews()
		{
			foreach (var viewButton in viewButtonsCollection)
			{
				if (lockedHandbookViews.Contains(viewButton.TargetHandbookView))
				{
					viewButton.SetLocked(true);
				}
				else
				{
					viewButton.SetLocked(false);
				}
			}

			if (this.lockedHandbookViews.Contains(this.CurrentView))
			{
				var unlockedView = this.viewsCollection.Find(x => !this.lockedHandbookViews.Contains(x));
				this.SwitchView(unlockedView);
			}
		}

		/// <summary>
		/// Returns null when every view is locked or disabled.
		/// </summary>
		private GUIHandbookViewBase GetFirstAvailableViewToOpen()
		{
			return viewsCollection.FirstOrDefault(x => !IsHandbookViewLocked(x) && !IsHandbookViewDisabled(x));
		}

		#endregion
	}
}
