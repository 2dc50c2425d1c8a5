/*
 * Settings screen with one toggle for the custom menu. A click does not switch the menu at once.
 * Instead it marks the toggle as pending, shows the requested state and hooks
 * ChangeCustomMenuState to the day flow's EndOfDayBegan event, where the switch is applied and the
 * hook removed. A second click before then cancels the request. OnEnable redraws the toggle from
 * the service state plus the pending flag, and hides the toggle until the custom menu has been
 * introduced.
 */
using Baking.GUI.PhoneUI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pizza.GUI.PhoneUI
{
    public class SettingsView : MobileAppView
    {
        private const string TOGGLE_ACTIVE_LOC_KEY = "dlc_base_settings_toggle_active";
        private const string TOGGLE_INACTIVE_LOC_KEY = "dlc_base_settings_toggle_inactive";

        [SerializeField] private Sprite defaultEnabledSprite = default;
        [SerializeField] private Sprite defaultDisabledSprite = default;
        [SerializeField] private Color activeColor = default;
        [SerializeField] private Color nonActiveColor = default;
        [SerializeField] private CS.GUI.ScreenUI.ScreenGUIGameSettings.ModeToggle customMenuToggle = default;

        /// <summary>
        /// This is a live value from the service that changes when ChangeCustomMenuState runs, so
        /// each read below sees the state at that moment.
        /// </summary>
        private bool IsCustomMenuEnabled => Game.CurrentPizzaGameService.CustomMenuService.IsMenuEnabled;

        private void Start()
        {
            customMenuToggle.ToggleButton.onClick.AddListener(TryChangeCustomMenuState);
        }

        private void OnEnable()
        {
            // While a change is pending, the toggle shows the requested state, the opposite of the
            // current one: with the menu enabled and a disable requested, it shows inactive.
            var predicateToSetToggle = customMenuToggle.IsChangingToggleState ? !IsCustomMenuEnabled : IsCustomMenuEnabled;
            SetToggleState(customMenuToggle, predicateToSetToggle);
            var customMenuWasIntroduced = Game.CurrentPizzaGameService.CustomMenuService.WasAlreadyIntroduced;
            customMenuToggle.ParentObject.SetActive(customMenuWasIntroduced);

            if (customMenuWasIntroduced)
            {
                customMenuToggle.EnabledDotImage.enabled = predicateToSetToggle;
                customMenuToggle.DisabledDotImage.enabled = !predicateToSetToggle;
                customMenuToggle.ToggleStateText.text = predicateToSetToggle ? TOGGLE_ACTIVE_LOC_KEY : TOGGLE_INACTIVE_LOC_KEY;
            }

            // Gives gamepad navigation focus to the toggle button.
            EventSystem.current.SetSelectedGameObject(customMenuToggle.ToggleButton.gameObject);
        }

        private void ChangeCustomMenuState()
        {
            if (customMenuToggle == null)
            {
                return;
            }

            // Applies the switch at end of day; the reads of IsCustomMenuEnabled after this line
            // see the new value.
            Game.CurrentPizzaGameService.CustomMenuService.ChangeMenuState(!IsCustomMenuEnabled);

            customMenuToggle.SetIsChangingToggleState(!IsCustomMenuEnabled);

            if (customMenuToggle.EnabledDotImage != null)
            {
                customMenuToggle.EnabledDotImage.enabled = IsCustomMenuEnabled;
            }
            if (customMenuToggle.DisabledDotImage != null)
            {
                customMenuToggle.DisabledDotImage.enabled = !IsCustomMenuEnabled;
            }
            if (customMenuToggle.ToggleStateText != null)
            {
                customMenuToggle.ToggleStateText.text = IsCustomMenuEnabled ? TOGGLE_ACTIVE_LOC_KEY : TOGGLE_INACTIVE_LOC_KEY;
            }

            // Clears the pending flag so the next OnEnable shows the actual state.
            customMenuToggle.SetIsChangingToggleState(false);

            if (Game.CurrentPizzaGameService.DayFlow is PizzaDayFlowManager dayFlowManager)
            {
                // Unhooks itself so the switch happens once per request.
                dayFlowManager.EndOfDayBegan -= ChangeCustomMenuState;
            }
        }

        private void TryChangeCustomMenuState()
        {
            // Scheduling needs a PizzaDayFlowManager; with any other day flow, the click is logged
            // and ignored.
            if (!(Game.CurrentPizzaGameService.DayFlow is PizzaDayFlowManager dayFlowManager))
            {
                Debug.LogError("Game.CurrentGameService.DayFlow is not StandardDayFlowManager, early return");
                return;
            }

            // If a change is already pending, the click cancels it, redrawing the current state
            // and removing the end-of-day hook.
            if(customMenuToggle.IsChangingToggleState)
            {
                HandleToggleStateChange(customMenuToggle, false, IsCustomMenuEnabled);
                dayFlowManager.EndOfDayBegan -= ChangeCustomMenuState;
                return;
            }
            // If nothing is pending, the click marks the toggle pending, shows the opposite of the
            // current state and schedules the switch.
            HandleToggleStateChange(customMenuToggle, true, !IsCustomMenuEnabled);
            dayFlowManager.EndOfDayBegan += ChangeCustomMenuState;
        }

        private void HandleToggleStateChange(CS.GUI.ScreenUI.ScreenGUIGameSettings.ModeToggle targetToggle, bool isChangingMode, bool shouldBeEnabled)
        {
            targetToggle.SetIsChangingToggleState(isChangingMode);
            SetToggleState(targetToggle, shouldBeEnabled);
           
        }
        /// <summary>
        /// The toggle's own sprites are used when set, otherwise the view's defaults; a true
        /// predicate draws the active look and false the inactive one.
        /// </summary>
        private void SetToggleState(CS.GUI.ScreenUI.ScreenGUIGameSettings.ModeToggle targetToggle, bool predicate)
        {
            var targetEnabledSprite = targetToggle.EnabledSprite ? targetToggle.EnabledSprite : defaultEnabledSprite;
            var targetDisabledSprite = targetToggle.DisabledSprite ? targetToggle.DisabledSprite : defaultDisabledSprite;

            var toggleTextLocalizationValue = predicate ? TOGGLE_ACTIVE_LOC_KEY : TOGGLE_INACTIVE_LOC_KEY;
            var toggleTextColor = predicate ? activeColor : nonActiveColor;
            
            targetToggle.ToggleButton.image.sprite = predicate ? targetEnabledSprite:  targetDisabledSprite;
            targetToggle.EnabledDotImage.enabled = predicate;
            targetToggle.DisabledDotImage.enabled = !predicate;
            targetToggle.ToggleStateText.text = toggleTextLocalizationValue;
            targetToggle.ToggleStateText.color = toggleTextColor;
        }
    }
}
