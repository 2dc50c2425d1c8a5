/*
 * Runs the end-of-day summary as a coroutine. It closes open windows and popups, prepares every
 * screen, opens the earnings screen with its entry animation, and then walks a chain of screens
 * linked through each screen's NextScreen and PreviousScreen. The navigation buttons and the
 * joystick accept or back inputs move along this chain, skipping screens whose ViewType is not
 * among the allowed flags. The coroutine also advances by itself when the current screen closes,
 * and ends the summary when the chain runs out. Other code can hold back the first screen,
 * restrict the allowed screens and set the buttons' states, which UpdateButtonsVisibility turns
 * into fades.
 */
using System.Collections;
using CS.GUI;
using LanleTix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WI;

namespace Shelter.GUI
{
    public class GUIShelterDaySummary : MonoBehaviour
    {
        [SerializeField]
        GUIShelterDayEarningsSummary firstScreen;
        [SerializeField]
        GUIFader totalFader;

        [Header("Entry animation")]
        [SerializeField]
        SimpleAnimator simpleAnimator;
        [SerializeField]
        AnimationClip entryAnimation;

        [Header("Navigation buttons")]
        [SerializeField]
        Button prevButton;
        [SerializeField]
        Button nextButton;
        [SerializeField]
        GUIFader prevButtonFader;
        [SerializeField]
        GUIFader nextButtonFader;

        [Header("Money")]
        [SerializeField]
        GUIFader moneyFader;
        [SerializeField]
        TMP_Text moneyText;

        /// <summary>
        /// States set by other code; UpdateButtonsVisibility combines them with each screen's own
        /// disable flags, and the click handlers check them again.
        /// </summary>
        bool nextButtonInteractable = true;
        bool nextButtonActive = true;
        bool previousButtonInteractable = true;
        bool previousButtonActive = true;

        /// <summary>
        /// Filled in Start from all child screens; GetScreenOfType and the begin and end hooks
        /// iterate it.
        /// </summary>
        GUIShelterDaySummaryScreen[] screens;
        GUIShelterDaySummaryScreen currentScreen;
        [EnumFlag]
        ShelterDaySummaryViewType currentPossibleWindows = ShelterDaySummaryViewType.All;

        /// <summary>
        /// While true, StartSummary waits after preparing the screens and before showing the first
        /// one.
        /// </summary>
        bool holdShowFirstScreen = false;
        public GUIShelterDaySummaryScreen CurrentScreen => currentScreen;
        public bool IsActive { get; private set; }

        public Button NextButton => nextButton;
        public Button PrevButton => prevButton;

        void Awake()
        {
            PrevButton.onClick.AddListener(PreviousButtonOnClick);
            NextButton.onClick.AddListener(NextButtonOnClick);
        }

        void Start()
        {
            totalFader.InstantFadeOut();
            // The true argument includes inactive children, so screens that start disabled are
            // still found, closed here and used in summaries.
            screens = GetComponentsInChildren<GUIShelterDaySummaryScreen>(true);
            foreach(var screen in screens)
            {
                screen.CloseInstant();
            }
        }

        void Update()
        {
            // Navigation input is ignored while a caravan trade quantity popup, the world map's
            // faction details or the world map screen's reward window is active.
            var caravanTradeWindow = currentScreen as CaravanTrade.GUICaravanTradeWindow;
            bool factionDetailsActive = GUIShelter.Me.WorldMap.FactionDetails.IsActive;
            // GetScreenOfType returns the base type, hence the cast; if no world map screen
            // exists, this yields false.
            bool rewardWindowActive = (GetScreenOfType<GUIDaySummaryWorldMap>() as GUIDaySummaryWorldMap)?.RewardWindow.IsActive ?? false;
            bool quantityPopupActive = caravanTradeWindow is null ? false : caravanTradeWindow.QuantityPopup.IsActive;
            if(!quantityPopupActive && !factionDetailsActive && !rewardWindowActive)
            {
                HandleInput();
            }
        }

        void HandleInput()
        {
            if(Game.Input.JoystickControl && IsActive)
            {
                if(Game.Input.ShelterDaySummaryAccept.GetButtonDown() && NextButton.IsInteractable())
                {
                    NextButton.onClick?.Invoke();
                }
                // Back also needs the current screen to have a direct previous link, besides the
                // button being interactable.
                if(Game.Input.ShelterDaySummaryBack.GetButtonDown() && PrevButton.IsInteractable() && currentScreen != null && currentScreen.PreviousScreen != null)
                {
                    PrevButton.onClick?.Invoke();
                }
            }
        }

        public void HoldFirstScreenShow()
        {
            holdShowFirstScreen = true;
        }

        public void UnHoldFirstScreenShow()
        {
            holdShowFirstScreen = false;
        }

        public void SetNextButtonInteractable(bool interactable)
        {
            nextButtonInteractable = interactable;
            UpdateButtonsVisibility(currentScreen);
        }

        public void SetNextButtonActive(bool isActive)
        {
            nextButtonActive = isActive;
            UpdateButtonsVisibility(currentScreen);
        }

        public void SetPreviousButtonInteractable(bool interactable)
        {
            previousButtonInteractable = interactable;
            UpdateButtonsVisibility(currentScreen);
        }

        public void SetPreviousButtonActive(bool isActive)
        {
            previousButtonActive = isActive;
            UpdateButtonsVisibility(currentScreen);
        }

        /// <summary>
        /// Returns the first child screen that is a T, or null; the result is typed as the base
        /// class.
        /// </summary>
        public GUIShelterDaySummaryScreen GetScreenOfType<T>() where T : GUIShelterDaySummaryScreen
        {
            foreach(var screen in screens)
            {
                if(screen is T)
                {
                    return screen;
                }
            }
            return null;
        }

        public void SetSummaryWindows(ShelterDaySummaryViewType possibleWindows)
        {
            currentPossibleWindows = possibleWindows;
        }

        public void ResetPossibleWindows()
        {
            currentPossibleWindows = ShelterDaySummaryViewType.All;
        }

        public IEnumerator StartSummary()
        {
            // A second call while a summary is running ends at once, so only one coroutine drives
            // the screens.
            if(IsActive)
            {
                yield break;
            }
            IsActive = true;

            // Iterating from the end keeps the loop valid if closing a window removes it from the
            // list.
            for (int i = GUIGenericWindow.activeWindows.Count - 1; i >= 0; i--)
            {
                GUIGenericWindow.activeWindows[i].CloseWindow();
            }
            for (int i = CS.GUI.Popups.GUIPopup.allPopups.Count - 1; i >= 0; i--)
            {
                if (!CS.GUI.Popups.GUIPopup.allPopups[i].IsNull())
                {
                    CS.GUI.Popups.GUIPopup.allPopups[i].Hide();
                }
            }
            // The kitchen money display is hidden during the summary, which shows its own money
            // text; it is switched back on at the end.
            GUIKitchen.Me.money.gameObject.SetActive(false);

            yield return new WaitForSecondsRealtime(.5f);

            // Every screen is prepared before any is shown, so each one already has its data when
            // navigation reaches it.
            foreach(var screen in screens)
            {
                screen.OnSummaryBegin();
            }

            totalFader.InstantFadeIn();
            while(holdShowFirstScreen)
            {
                yield return null;
            }

            yield return ShowFirstScreen();

            // Polls each frame. While the current screen is open, only the buttons are refreshed;
            // once it closes, by a button or on its own, the loop advances. A following dishes
            // summary is always entered; otherwise, with the endgame unlocked, the coroutine stops
            // here without fading out or calling OnSummaryEnd.
            while(currentScreen != null)
            {
                if(!currentScreen.IsActive)
                {
                    if (GetNextScreen(currentScreen) is GUIShelterDishesSummary)
                    {
                        GoToNextScreen();
                    }
                    else if(Game.CurrentShelterGameService.Lore.EndgameUnlocked)
                    {
                        currentScreen = null;
                        ResetPossibleWindows();
                        IsActive = false;
                        yield break;
                    }
                    else
                    {
                        GoToNextScreen();
                    }
                }
                else
                {
                    UpdateButtonsVisibility(currentScreen);
                }
                yield return null;
            }

            // Reached when the chain ends: the buttons fade out, the summary hides, every screen
            // gets OnSummaryEnd, and the kitchen money display is reactivated in its hidden state.
            UpdateButtonsVisibility(null);

            totalFader.InstantFadeOut();
            foreach (var screen in screens)
            {
                screen.OnSummaryEnd();
            }

            ResetPossibleWindows();
            IsActive = false;
            GUIKitchen.Me.money.HideInstant();
            GUIKitchen.Me.money.gameObject.SetActive(true);
        }

        IEnumerator ShowFirstScreen()
        {
            // The next button's fader stays disabled for the entry animation and is switched back
            // on after it.
            nextButtonFader.enabled = false;
            GUIKitchen.Me.FadeController.FadeIn(null, 0.26666668f, false, null, 0.9f);
            currentScreen = firstScreen;
            // The instant update makes the first screen's buttons appear without a fade.
            UpdateButtonsVisibility(currentScreen, true);
            UpdateMoneyVisibility();
            firstScreen.OpenInstant();
            moneyFader.InstantFadeIn();

            simpleAnimator.Play(entryAnimation);

            yield return firstScreen.FirstTimeOpenAnimation();

            nextButtonFader.enabled = true;
        }

        void ShowScreen(GUIShelterDaySummaryScreen screen)
        {
            // A null or disallowed screen is not opened; currentScreen has already been set by the
            // caller, so a null here makes StartSummary's loop end the summary.
            if(screen is null || !currentPossibleWindows.HasFlag(screen.ViewType))
            {
                return;
            }

            UpdateButtonsVisibility(screen);
            UpdateMoneyVisibility();
            screen.OpenWindow();
        }

        void NextButtonOnClick()
        {
            if(nextButtonInteractable && nextButtonActive)
            {
                GoToNextScreen();
            }
        }

        void PreviousButtonOnClick()
        {
            if(previousButtonInteractable && previousButtonActive)
            {
                GoToPreviousScreen();
            }
        }

        void GoToNextScreen()
        {
            if(currentScreen is null)
            {
                return;
            }

            // Closes the current screen, then opens the next allowed one; when none is left,
            // currentScreen becomes null and StartSummary ends the summary.
            currentScreen.CloseWindow();
            currentScreen = GetNextScreen(currentScreen);
            ShowScreen(currentScreen);
        }

        void GoToPreviousScreen()
        {
            if(currentScreen is null)
            {
                return;
            }
            
            currentScreen.CloseWindow();
            currentScreen = GetPreviousScreen(currentScreen);
            ShowScreen(currentScreen);
        }

        void UpdateMoneyVisibility()
        {
            moneyText.text = GUIShelterMoneyMonitor.FormatMoney(PlayerStats.Me.Cash);
            // Reads currentScreen, so callers must set it before calling this.
            moneyFader.Fade(currentScreen.ShowMoney);
        }

        /// <summary>
        /// The next button shows when it is active and the screen does not disable it; the previous
        /// button also needs an allowed earlier screen. A null screen fades both out.
        /// </summary>
        void UpdateButtonsVisibility(GUIShelterDaySummaryScreen screen, bool instant = false)
        {
            nextButton.interactable = nextButtonInteractable;
            bool screensNextButton = nextButtonActive && screen != null && !screen.DisableNextButton;
            if(instant)
            {
                nextButtonFader.FadeInstant(screensNextButton);
            }
            else
            {
                nextButtonFader.Fade(screensNextButton);
            }

            prevButton.interactable = previousButtonInteractable;
            bool screenPrevButton = previousButtonActive && screen != null && !screen.DisableBackButton
                && GetPreviousScreen(screen) != null;
            if(instant)
            {
                prevButtonFader.FadeInstant(screenPrevButton);
            }
            else
            {
                prevButtonFader.Fade(screenPrevButton);
            }
        }

        /// <summary>
        /// Follows PreviousScreen links past screens whose ViewType is not allowed. For example,
        /// with links A to B to C and B disallowed, going back from C gives A. Returns null at the
        /// start of the chain.
        /// </summary>
        GUIShelterDaySummaryScreen GetPreviousScreen(GUIShelterDaySummaryScreen screen)
        {
            screen = screen.PreviousScreen;
            while(screen != null && !currentPossibleWindows.HasFlag(screen.ViewType))
            {
                screen = screen.PreviousScreen;
            }
            return screen;
        }

        /// <summary>
        /// The same walk forwards through NextScreen, which a screen may override; the earnings
        /// screen does this to reach its details screen.
        /// </summary>
        GUIShelterDaySummaryScreen GetNextScreen(GUIShelterDaySummaryScreen screen)
        {
            screen = screen.NextScreen;
            while(screen != null && !currentPossibleWindows.HasFlag(screen.ViewType))
            {
                screen = screen.NextScreen;
            }
            return screen;
        }
    }
}
