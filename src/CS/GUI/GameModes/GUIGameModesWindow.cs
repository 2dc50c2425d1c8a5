/*
 * Window that lists the game modes. On init it spawns one button per configured mode, hands each
 * mode its button and a selection callback, and tracks the chosen mode in CurrentGameMode. Each
 * launch method hides the window, clears UI selection, reports the choice to analytics, and starts
 * the game or opens a sub-window. Sub-windows get a back callback that reopens this window and
 * reselects the mode they came from. In Update, joystick input drives focus recovery and toggles
 * the description.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using CS.Analytics.Events;
using LanleTix;
using CS.GUI.Leaderboards;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FENRATRA.Analytics;
using FENRATRA.Analytics.Templates;



namespace CS.GUI.GameModes
{
	public class GUIGameModesWindow : GUISingleInitWindow
	{
		[SerializeField] private GUIGameModeButton btnPrefab;
		[SerializeField] private RectTransform       contentParent;

		[SerializeField] private List<GUIGameMode> gameModes;

		[SerializeField] private GUIButtonGroup          selectionController;
		[SerializeField] private GUIJoystickScrollViewUpdater scrollTracker;

		[SerializeField] private RectTransform[] kitchenSelectionElements;

		[SerializeField] private GUIGameModePropertiesHelper descriptionDescriptionElements;

		[field: SerializeField] private GUICookSchool   cookSchool;
		[field: SerializeField] private GUILeaderboards leaderboards;


		[field: SerializeField] private GUISuperhot superhotUI;

		public GUIGameMode CurrentGameMode { get; private set; }


		/// <summary>
		/// Filled in the same order as gameModes by InitView, so an index here matches the mode at
		/// that index.
		/// </summary>
		private List<GUIGameModeButton> spawnedElements = new List<GUIGameModeButton>();

		protected override void Update()
		{
			// Without a joystick, the base update and scroll tracking always run, and the joystick
			// handling below is skipped.
			if (!Game.Input.JoystickControl)
			{
				base.Update();
				scrollTracker.Update(spawnedElements.Select(x => x.gameObject), false);
				return;
			}

			// With a joystick, the base update and scrolling run only while a mode button holds
			// focus; otherwise cancel pulls focus back to the current mode's button.
			if (spawnedElements.Any(x => EventSystem.current.currentSelectedGameObject == x.gameObject))
			{
				base.Update();
				scrollTracker.Update(spawnedElements.Select(x => x.gameObject), false);
			}
			else if (Game.Input.UICancel.GetButtonDown())
			{
				// Clearing first makes the next call take effect even if that button is already
				// the selected object, because EventSystem ignores re-selecting the current
				// object.
				EventSystem.current.SetSelectedGameObject(null);
				EventSystem.current.SetSelectedGameObject(CurrentGameMode.SelectionButton.gameObject);
			}

			// Checked apart from the branches above. The description toggle can leave the focused
			// element inactive, and in that case the current mode rebuilds its navigation.
			if (Game.Input.UICancel2.GetButtonDown())
			{
				descriptionDescriptionElements.TriggerClick();
				if (!EventSystem.current.currentSelectedGameObject.activeInHierarchy)
				{
					CurrentGameMode.SetNavigation();
				}
			}
		}

		protected override void InitView()
		{
			base.InitView();
			
			foreach (GUIGameMode gameMode in gameModes)
			{
				// One button per mode, in list order. Init gives the mode its button and
				// OnGameModeChanged to call when the mode is chosen.
				var btn = Instantiate(btnPrefab, contentParent);
				spawnedElements.Add(btn);
				gameMode.Init(btn, OnGameModeChanged);
			}

			// Needs at least one mode, since the first spawned button is the default selection.
			selectionController.InitDynamically(spawnedElements.Select(x => x.gameObject).ToList(), spawnedElements[0].gameObject);
			
			Game.Coroutines.StartWaitForNextFrame(SetUpNavigation);
			
			descriptionDescriptionElements.Init();
		}

		void OnDestroy()
		{
			descriptionDescriptionElements.Deinit();
		}

		private void OnGameModeChanged(GUIGameMode selectedGameMode)
		{
			// Picking the same mode again does not hide it. Switching hides the old panel first;
			// for example, going from Baking to Pizza runs the baking Hide, which saves its
			// tutorial choice.
			if (CurrentGameMode != null && CurrentGameMode != selectedGameMode)
			{
				CurrentGameMode.Hide();
			}
			CurrentGameMode = selectedGameMode;
			descriptionDescriptionElements.ShrinkDescription();

			descriptionDescriptionElements.UpdateParametersParent(CurrentGameMode.ParametersParent);

			// The kitchen selection rows are shown or hidden together, according to the new mode.
			foreach (var element in kitchenSelectionElements.Select(e => e.gameObject))
			{
				element.SetActive(CurrentGameMode.IsKitchenSelectionAvailable);
			}
		}

		public override void Show(Action onBack, Action onHide)
		{
			base.Show(onBack, onHide);
			// Unity's object test counts a destroyed mode as absent, so the window falls back to
			// the first mode.
			var startMode = CurrentGameMode ? CurrentGameMode : gameModes[0];
			// Cleared so that the next OnGameModeChanged finds no previous mode and hides nothing.
			CurrentGameMode = null;
			Game.Coroutines.StartWaitForNextFrame(delegate
			{
				EventSystem.current.SetSelectedGameObject(startMode.SelectionButton.gameObject);
				startMode.SelectionButton.ShowGameViewAction(false);
			});
		}

		public override void BackToPrevious()
		{
			// When the opener supplied a back callback, the base window handles going back;
			// otherwise this window closes and the main menu opens.
			if (OnBack is not null)
			{
				base.BackToPrevious();
				return;
			}

			Hide();
			GUIMenu.Me.MainMenuUI.Show();
		}

		public override void Hide()
		{
			base.Hide();
			// Hiding the window also hides the active mode panel, and the panels here write their
			// settings to player prefs when hidden.
			if (CurrentGameMode != null)
			{
				CurrentGameMode.Hide();
			}
		}

		public void SetUpNavigation()
		{
			List<Selectable> selectables = new List<Selectable>();
			foreach (var btn in spawnedElements)
			{
				// Assumes every spawned button carries a Button component.
				selectables.Add(btn.GetComponent<Button>());
			}

			selectables.ToArray().SetAutoNavigation(true, autoSelectFirstElement: true);
		}

		/// <summary>
		/// Makes sure a mode's panel is open: the current mode's, or the first mode's when none is
		/// current.
		/// </summary>
		public void CheckIfGameModeIsSelected()
		{
			var mode = CurrentGameMode ? CurrentGameMode : gameModes[0];
			CheckIfGameModeIsSelected(spawnedElements.IndexOf(mode.SelectionButton));
		}

		public void CheckIfGameModeIsSelected(int index)
		{

			Game.Coroutines.StartWaitForNextFrame(delegate
			{
				// Runs one frame later, and simulates a click only when a different mode is
				// current; calling it for the mode that is already current does nothing.
				if (spawnedElements.IndexOf(CurrentGameMode.SelectionButton) != index)
				{
					EventSystem.current.SetSelectedGameObject(spawnedElements[index].gameObject);
					// Invoking onClick runs the button's normal click handlers, as if the player
					// had clicked it.
					EventSystem.current.currentSelectedGameObject.GetComponent<Button>().onClick.Invoke();
				}
			});
		}

		public void CheckIfGameModeIsSelected(GameState gameType)
		{
			// Uses the first mode with a matching GameState. If none matches, or that mode has no
			// button, the error is logged and nothing is selected.
			GUIGameMode localGameMode = gameModes.Find(x => x.GameModeType == gameType);

			if (localGameMode.IsNull()) { Debug.LogError($"GUIGameMode is null, early return"); return; }
			if (localGameMode.SelectionButton.IsNull()) { Debug.LogError($"SelectionButton of gamemode {localGameMode} is null, early return"); return; }

			int index = spawnedElements.IndexOf(localGameMode.SelectionButton);
			CheckIfGameModeIsSelected(index);
		}

		public GUICookSchool CookSchoolUI => cookSchool;

		public GUILeaderboards LeaderboardsUI => leaderboards;

		public GUISuperhot SuperhotUI => superhotUI;

		private void SendGameModeSelectedEvent(GameState gameState)
		{
			// Analytics is skipped when no AnalyticsManager instance exists.
			if (AnalyticsManager.Me != null)
				AnalyticsManager.Me.OnGameModeSelected(gameState);
		}

		public void CookSchool()
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.CookingSchool);
			// The back callback reopens this window with its original back and hide actions, then
			// reselects the cooking school mode.
			CookSchoolUI.Show(delegate
			{
				Show(OnBack, OnHide);
				CheckIfGameModeIsSelected(GameState.CookingSchool);
			}, null);
		}

		public void BaseCareer(string kitchenId, int levelStart=0, bool startTutorial=false, bool timeConstrained=false)
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.Career);
			GameManager.Me.StartBaseCareer(kitchenId, levelStart, startTutorial, true, true, timeConstrained);
		}

		public void PelneLor(string kitchenId, int timeInMinutes, int starsTarget, bool useClassicRecipes, bool tutorial, Action onComplete = null)
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.PelneLor);
			// The kitchen id is always "PelneLorKitchen" here, so the kitchenId argument has no
			// effect, and onComplete is never called.
			GameManager.Me.StartPelneLor("PelneLorKitchen", timeInMinutes, starsTarget, useClassicRecipes, tutorial, true);
		}

		public void ChristmasDinner(string kitchenID, ChristmasDinnerData christmasDinnerData)
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.ChristmasDinner);
			GameManager.Me.StartChristmasDinner(kitchenID, christmasDinnerData, true);
		}
		
		public void Baking(string kitchenID, bool tutorialActive = false)
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.Baking);
			GameManager.Me.StartBaking(kitchenID, tutorialActive, true);
		}
		public void Pizza(string kitchenID, bool tutorialActive = false)
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.Pizza);
			GameManager.Me.StartPizza(kitchenID, tutorialActive, true);
		}

		public void Shelter(string kitchenID, bool tutorialActive = false, bool fastDeliveryActive = true)
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.Shelter);
			GameManager.Me.StartShelter(kitchenID, tutorialActive, fastDeliveryActive, true);
		}

		public void Sushi(string kitchenID, bool tutorialActive = false, bool timeConstrained = true)
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.Sushi);
			GameManager.Me.StartSushi(kitchenID, tutorialActive, timeConstrained, true);
		}

		public void BaseSandboxGame(string kitchenId)
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.Sandbox);
			GameManager.Me.StartBaseSandbox(kitchenId, null, true);
		}

		public void BakingSandboxGame(string kitchenId)
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.BakingSandbox);
			GameManager.Me.StartBakingSandbox(kitchenId, null, true);
		}

		public void PizzaSandboxGame(string kitchenId)
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.PizzaSandbox);
			// The oven pref (1 when missing) is read before launch. The callback writes that same
			// value back under the same key when StartPizzaSandbox invokes it; for example, a
			// stored 0 is restored as 0.
			var ovenSetting = PlayerPrefs.GetInt("pizza_sandbox_oven_setupPref", 1);
			GameManager.Me.StartPizzaSandbox(kitchenId, () => { PlayerPrefs.SetInt("pizza_sandbox_oven_setupPref", ovenSetting); }, true);
		}

		public void ShelterSandboxGame(string kitchenId)
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.ShelterSandbox);
			GameManager.Me.StartShelterSandbox(kitchenId, true);
		}

		public void SushiSandboxGame(string kitchenId)
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.SushiSandbox);
			GameManager.Me.StartSushiSandbox(kitchenId, true);
		}

		public void Leaderboards()
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.Leaderboards);
			// As in CookSchool, the back callback reopens this window and reselects the
			// leaderboards mode.
			LeaderboardsUI.Show(delegate
			{
				Show(OnBack, OnHide);
				CheckIfGameModeIsSelected(GameState.Leaderboards);
			}, null);
		}

		public void SuperhotMode()
		{
			Hide();
			EventSystem.current.SetSelectedGameObject(null);
			SendGameModeSelectedEvent(GameState.SuperhotMode);
			// The back callback reopens this window and reselects the SuperhotMode entry.
			SuperhotUI.Show(delegate
			{
				Show(OnBack, OnHide);
				CheckIfGameModeIsSelected(GameState.SuperhotMode);
			}, null);
		}
	}
}
