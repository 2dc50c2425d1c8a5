/*
 * Settings window with two toggles, custom menu and relax mode, whose changes wait until the end
 * of the day. A click marks the toggle as pending, shows the state it will switch to, and
 * subscribes a handler to the day-flow manager's EndOfDayBegan; a second click before then cancels
 * both. When the day ends, the handler flips the game setting, clears the pending flag and
 * unsubscribes itself. The pending flags go into a save pack, and loading it hands them back to
 * this window, which resubscribes the handlers.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.ScreenUI
{
	public class ScreenGUIGameSettings : ScreenGUIWindowBase, ISaveable
	{
		private const string TOGGLE_ACTIVE_LOC_KEY = "dlc_base_settings_toggle_active";
		private const string TOGGLE_INACTIVE_LOC_KEY = "dlc_base_settings_toggle_inactive";
		[SerializeField] private Sprite defaultEnabledSprite;
		[SerializeField] private Sprite defaultDisabledSprite;
		[SerializeField] private ModeToggle customMenuToggle;
		[SerializeField] private ModeToggle relaxModeToggle;

		/// <summary>
		/// Holds the inspector-set parts of one toggle row plus its pending flag, which is true
		/// while a change waits for the end of the day.
		/// </summary>
		[Serializable]
		public class ModeToggle
		{
			[SerializeField] private Button toggleButton;
			[SerializeField] private GameObject changeNextDayText;
			[SerializeField] private Sprite enabledSprite;
			[SerializeField] private Sprite disabledSprite;
			[SerializeField] private Image enabledDotImage;
			[SerializeField] private Image disabledDotImage;
			[SerializeField] private AutoLocalizedTextMeshProUGUI toggleStateText;
			[SerializeField] private GameObject parentObject;
			
			public Button ToggleButton => toggleButton;
			public GameObject ChangeNextDayText => changeNextDayText;
			public Sprite EnabledSprite => enabledSprite;
			public Sprite DisabledSprite => disabledSprite;
			public Image EnabledDotImage => enabledDotImage;
			public Image DisabledDotImage => disabledDotImage;
			public AutoLocalizedTextMeshProUGUI ToggleStateText => toggleStateText;
			public GameObject ParentObject => parentObject;
			public bool IsChangingToggleState { get; private set; }

			public void SetIsChangingToggleState(bool desiredValue)
			{
				IsChangingToggleState = desiredValue;
			}
		}

		public bool SaveInDefaultSave { get; } = false;
		public int SavePriority { get; } = 0;

		private bool IsCustomMenuEnabled => Game.CurrentClassicGameService.MenuService.IsMenuEnabled;
		/// <summary>
		/// Relax mode counts as on exactly when recipe time is not constrained.
		/// </summary>
		private bool IsRelaxModeEnabled => Game.CurrentClassicGameService.StandardTime.IsRecipeTimeConstrained == false;

		private void Start()
		{
			customMenuToggle.ToggleButton.onClick.AddListener(TryChangeCustomMenuState);
			relaxModeToggle.ToggleButton.onClick.AddListener(TryChangeRelaxModeState);
			// Registers with the save system so the pending flags are saved; OnDestroy removes the
			// registration.
			Game.SaveLoadManager.RegisterToSave(this);
		}

		private void OnDestroy()
		{
			Game.SaveLoadManager.UnregisterFromSave(this);
		}

		private void OnEnable()
		{
			bool customMenuChangingState = customMenuToggle.IsChangingToggleState;
			bool relaxModeChangingState = relaxModeToggle.IsChangingToggleState;
			// Conduct XOR check for branchless method - if we are changing the state, we want to present exactly opposite, because xor returns true only if only one value is true.
			bool isCustomMenuEnabled =  customMenuChangingState ^ IsCustomMenuEnabled;
			// Example: relax mode on (true) with a change pending (true) gives true ^ true =
			// false, so the toggle shows off.
			bool isRelaxModeEnabled = relaxModeChangingState ^ IsRelaxModeEnabled;

			SetToggleState(customMenuToggle, isCustomMenuEnabled);
			SetToggleState(relaxModeToggle, isRelaxModeEnabled);

			relaxModeToggle.EnabledDotImage.enabled = isRelaxModeEnabled;
			relaxModeToggle.DisabledDotImage.enabled = !isRelaxModeEnabled;
			relaxModeToggle.ToggleStateText.text = isRelaxModeEnabled ? TOGGLE_ACTIVE_LOC_KEY : TOGGLE_INACTIVE_LOC_KEY;

			bool isCustomMenuIntroduced = Game.CurrentClassicGameService.MenuService.wasAlreadyIntroduced;
			// The custom menu row stays hidden until MenuService reports that it was introduced.
			customMenuToggle.ParentObject.SetActive(isCustomMenuIntroduced);

			if (isCustomMenuIntroduced)
			{
				customMenuToggle.EnabledDotImage.enabled = isCustomMenuEnabled;
				customMenuToggle.DisabledDotImage.enabled = !isCustomMenuEnabled;
				customMenuToggle.ToggleStateText.text = isCustomMenuEnabled ? TOGGLE_ACTIVE_LOC_KEY : TOGGLE_INACTIVE_LOC_KEY;
			}
		}

		/// <summary>
		/// Records whether a change is pending and draws the toggle in the shouldBeEnabled state.
		/// </summary>
		private void HandleToggleStateChange(ModeToggle targetToggle, bool isChangingMode, bool shouldBeEnabled)
		{
			targetToggle.SetIsChangingToggleState(isChangingMode);
			SetToggleState(targetToggle, shouldBeEnabled);
		}

		private void TryChangeCustomMenuState()
		{
			// A pending change needs a StandardDayFlowManager to hook into; any other day flow
			// logs an error and leaves the toggle as it was.
			StandardDayFlowManager dayManager = Game.CurrentGameService.DayFlow as StandardDayFlowManager;
			if (dayManager == null)
			{
				Debug.LogError("Game.CurrentGameService.DayFlow is not StandardDayFlowManager, early return");
				return;
			}
			// A second click cancels: the toggle shows the real state again and the day-end
			// handler is removed. Otherwise the toggle shows the opposite state and waits for
			// EndOfDayBegan.
			if (customMenuToggle.IsChangingToggleState)
			{
				HandleToggleStateChange(customMenuToggle, false, IsCustomMenuEnabled);
				dayManager.EndOfDayBegan -= ChangeCustomMenuState;
			}
			else
			{
				HandleToggleStateChange(customMenuToggle, true, !IsCustomMenuEnabled);
				dayManager.EndOfDayBegan += ChangeCustomMenuState;
			}
		}

		private void ChangeCustomMenuState()
		{
			// Flips the menu state; the lines below redraw the toggle from the new value.
			Game.CurrentClassicGameService.MenuService.ChangeMenuState(IsCustomMenuEnabled == false);
			customMenuToggle.SetIsChangingToggleState(IsCustomMenuEnabled == false);
			customMenuToggle.EnabledDotImage.enabled = IsCustomMenuEnabled;
			customMenuToggle.DisabledDotImage.enabled = IsCustomMenuEnabled == false;
			customMenuToggle.ToggleStateText.text = IsCustomMenuEnabled ? TOGGLE_ACTIVE_LOC_KEY : TOGGLE_INACTIVE_LOC_KEY;

			customMenuToggle.SetIsChangingToggleState(false);

			// If MenuService reports its tutorial unfinished, the pizza tutorial controller is
			// marked unfinished too.
			if (Game.CurrentClassicGameService.MenuService.IsTutorialFinished == false)
				LanleTix.TemporalSingleton<PizzaTutorialController>.Me.IsTutorialFinished = false;
			// Unsubscribes itself so the change applies at a single day end.
			if (Game.CurrentGameService.DayFlow is StandardDayFlowManager dayManager)
				dayManager.EndOfDayBegan -= ChangeCustomMenuState;
		}

		private void TryChangeRelaxModeState()
		{
			StandardDayFlowManager dayManager = Game.CurrentGameService.DayFlow as StandardDayFlowManager;
			if (dayManager == null)
			{
				Debug.LogError("Game.CurrentGameService.DayFlow is not StandardDayFlowManager, early return");
				return;
			}

			if (relaxModeToggle.IsChangingToggleState)
			{
				HandleToggleStateChange(relaxModeToggle, false, IsRelaxModeEnabled);
				dayManager.EndOfDayBegan -= ChangeRelaxModeState;
			}
			else
			{
				HandleToggleStateChange(relaxModeToggle, true, !IsRelaxModeEnabled);
				dayManager.EndOfDayBegan += ChangeRelaxModeState;
			}
		}

		private void ChangeRelaxModeState()
		{
			// Passing the current relax value flips it: with relax on, recipe time becomes
			// constrained, which turns relax off.
			Game.CurrentClassicGameService.StandardTime.SetIsRecipeTimeConstrained(IsRelaxModeEnabled);
			relaxModeToggle.SetIsChangingToggleState(IsRelaxModeEnabled == false);

			relaxModeToggle.SetIsChangingToggleState(false);
			if (Game.CurrentGameService.DayFlow is StandardDayFlowManager dayManager)
				dayManager.EndOfDayBegan -= ChangeRelaxModeState;
		}


		private void SetToggleState(ModeToggle targetToggle, bool predicate)
		{
			// Uses Unity's object truth test, so an unassigned per-toggle sprite falls back to the
			// window default.
			Sprite enabledEffectiveSprite = targetToggle.EnabledSprite ? targetToggle.EnabledSprite : defaultEnabledSprite;
			Sprite disabledEffectiveSprite = targetToggle.DisabledSprite ? targetToggle.DisabledSprite : defaultDisabledSprite;
			string locKeyToSet = predicate ? TOGGLE_ACTIVE_LOC_KEY : TOGGLE_INACTIVE_LOC_KEY;

			targetToggle.ToggleButton.image.sprite = predicate ? enabledEffectiveSprite : disabledEffectiveSprite;
			targetToggle.EnabledDotImage.enabled = predicate;
			targetToggle.DisabledDotImage.enabled = !predicate;
			targetToggle.ToggleStateText.text = locKeyToSet;
		}

		public ISavePack SaveYourself()
		{
			// Only the pending flags are saved; the settings themselves are held by the game
			// services.
			return new ScreenGUIGameSettingsSave().Set(customMenuToggle.IsChangingToggleState, relaxModeToggle.IsChangingToggleState);
		}

		/// <summary>
		/// Restores pending flags from a save and subscribes the matching day-end handlers.
		/// </summary>
		public void SetSaveData(bool isChangingCustomMenuState, bool isChangingRelaxModeState)
		{
			customMenuToggle.SetIsChangingToggleState(isChangingCustomMenuState);
			relaxModeToggle.SetIsChangingToggleState(isChangingRelaxModeState);
			if (Game.CurrentGameService.DayFlow is StandardDayFlowManager dayManager)
			{
				// Removing first keeps repeated loads from subscribing a handler twice; removing a
				// handler that was never added does nothing.
				dayManager.EndOfDayBegan -= ChangeCustomMenuState;
				dayManager.EndOfDayBegan -= ChangeRelaxModeState;
				if (isChangingCustomMenuState)
					dayManager.EndOfDayBegan += ChangeCustomMenuState;
				if (isChangingRelaxModeState)
					dayManager.EndOfDayBegan += ChangeRelaxModeState;
			}
		}
	}

	/// <summary>
	/// Save pack carrying the two pending flags. It has no binary payload, and after loading it
	/// pushes the flags to the first settings window found in ScreenGUI.
	/// </summary>
	[Serializable]
	public class ScreenGUIGameSettingsSave : ISavePack
	{
		public bool isChangingCustomMenuState;
		public bool isChangingRelaxModeState;

		public void BeforeSave()
		{
		}

		public void AfterLoad()
		{
			ScreenGUIGameSettings settings = ScreenGUI.Me.AllWindows.FirstOrDefault(x => x is ScreenGUIGameSettings && true) as ScreenGUIGameSettings;

			// Without a settings window, the loaded flags are dropped.
			if (settings != null)
				settings.SetSaveData(isChangingCustomMenuState, isChangingRelaxModeState);
		}

		public bool BinaryData(out int id, out byte[] data)
		{
			// Returning false with null data reports that there is no binary section.
			id = int.MinValue;
			data = null;
			return false;
		}

		public void DeserializeBinary(System.Collections.Generic.Dictionary<int, byte[]> data)
		{
		}

		/// <summary>
		/// Returns itself so SaveYourself can build and return the pack in one expression.
		/// </summary>
		public ISavePack Set(bool isChangingCustomMenuToggleState, bool isChangingRelaxModeToggleState)
		{
			isChangingCustomMenuState = isChangingCustomMenuToggleState;
			isChangingRelaxModeState = isChangingRelaxModeToggleState;
			return this;
		}
	}
}
