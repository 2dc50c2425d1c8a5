/*
 * Runs the leaderboard round's UI flow. Init optionally shows a tutorial slide show, then
 * StartCountdownAndPerksSetup pauses game time and either opens the perks slide show or starts the
 * game directly. Starting hands LeaderboardsManager a coroutine that plays the countdown
 * animation; when that ends, a loop starts that updates the elapsed-time label every tenth of a
 * real second. The class also shows confirmation popups for leaving or restarting and opens the
 * score summary.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine;
using System.Globalization;

namespace CS.GUI
{
    public class LeaderboardsUI : MonoBehaviour
    {
        [Header("Tutorial")]
        [SerializeField]
        private GUISlideShow tutorial;

        [Header("Perks Setup")]
        [SerializeField]
        private GUISlideShow perksSetup;

        [Header("Summary")]
        [SerializeField]
        private GUILeaderboardsSummary summary;

        RectTransform countdownRect;

        Coroutine timerCoroutine;

        public static LeaderboardsUI Me
        {
            get;
            private set;
        }

        public bool IsDuringCountdown { get; private set; }
        public bool IsInitialized { get; private set; }

        GUILeaderboardsAnimatedCounter countdown;
        GUILeaderboardsAnimatedTimer animatedTimer;

        void Awake()
        {
            Me = this;
            // The true argument includes inactive children, so both components are found even
            // while hidden.
            countdown = GetComponentInChildren<GUILeaderboardsAnimatedCounter>(true);
            animatedTimer = GetComponentInChildren<GUILeaderboardsAnimatedTimer>(true);
        }

        void OnDestroy()
        {
            DeInit();
        }

        public void Init()
        {
            tutorial.HideWindow();
            perksSetup?.HideWindow();

            // A stored value of 1 means the tutorial is shown; the tutorial's completion callback
            // then continues the flow.
            if (GetProperTutorialIndicator() == 1)
            {
                tutorial.OpenWindow(StartCountdownAndPerksSetup, null, true);
            }
            else
            {
                StartCountdownAndPerksSetup();
            }
            IsInitialized = true;
        }

        private int GetProperTutorialIndicator()
        {
            var currentGameState = LanleTix.Singleton<GameManager>.Me.GameState;
            // Defaults to 1, so a missing preference, or any game state other than the two handled
            // ones, shows the tutorial.
            var showTutorial = (1);

            if (currentGameState == GameState.Leaderboards)
            {
                return PlayerPrefs.GetInt("tutorialLeaderboards", showTutorial);
            }
            else if (currentGameState == GameState.SuperhotMode)
            {
                return PlayerPrefs.GetInt("SuperhotTutorialSelectionPrefID", showTutorial);
            }

            return showTutorial;
        }

        private void StartCountdownAndPerksSetup()
        {
            LanleTix.Singleton<GameManager>.Me.PauseTime();

            if(perksSetup != null && PlayerPrefs.GetInt("perksLeaderboards", 1) == 1)
            {
                // StartTimerUpdateCoroutine is called only when the perks window completes, so the
                // countdown starts after perks are chosen; time is unpaused only in the else
                // branch.
                perksSetup.OpenWindow(() => LeaderboardsManager.Me.StartGame(StartTimerUpdateCoroutine()),
                    null,
                    true);
            }
            else
            {
                LanleTix.Singleton<GameManager>.Me.UnpauseTime();
                LeaderboardsManager.Me.StartGame(StartTimerUpdateCoroutine());
            }
        }

        private Coroutine StartTimerUpdateCoroutine()
        {
            IsDuringCountdown = true;
            // The countdown runs for initialWaitTime. Its end callback clears IsDuringCountdown
            // and stores the timer loop so that StopTimer can stop it.
            return StartCoroutine(countdown.PlayAnimLooped(LeaderboardsManager.Me.initialWaitTime, () =>
            {
            }, () =>
            {
                IsDuringCountdown = false;
                timerCoroutine = StartCoroutine(TimerUpdate());
            }));
        }

        public void DeInit()
        {
            LeaderboardsUI.Me = null;
        }

        private IEnumerator TimerUpdate()
        {
            if (animatedTimer == null)
                yield break;

            animatedTimer.ShowTimer();

            // One wait object is reused on each iteration; real time keeps the label updating
            // while game time is paused.
            var waitYield = new WaitForSecondsRealtime(0.1f);
            while (true)
            {
                var str = GetTimeString();
                animatedTimer.UpdateElapsedTimeLabel(str);
                yield return waitYield;
            }
        }

        public void StopTimer()
        {
            if (timerCoroutine != null)
                StopCoroutine(timerCoroutine);
        }

        public void BackToMenu(GUIGenericWindow genericWindow)
        {
            GUIKitchen.Me.defaultPopup.Show("", Localization.Get("lb_exit_confirm"), Localization.Get("menu_yes"), Localization.Get("menu_no"), () =>
            {
                genericWindow.CloseWindow();
                // The callback passed to OpenMainMenu switches to the leaderboards game-mode panel
                // and hides the main menu panel.
                LanleTix.Singleton<GameManager>.Me.OpenMainMenu(() =>
                {
                    GUIMenu.Me.GameModesUI.Leaderboards();
                    GUIMenu.Me.MainMenuUI.Hide();
                });
            }, () =>
            {
                GUIKitchen.Me.defaultPopup.Hide();
            }, "", "", "", "", true, true, true, true);
        }

        public void Restart(GUIGenericWindow genericWindow)
        {
            GUIKitchen.Me.defaultPopup.Show("", Localization.Get("lb_restart_confirm"), Localization.Get("menu_yes"), Localization.Get("menu_no"), () =>
            {
                // Null-conditional calls let the confirm action run without a window, or when no
                // manager instance exists.
                genericWindow?.CloseWindow();
                LeaderboardsManager.Me?.RestartGame(null);
            }, () =>
            {
                GUIKitchen.Me.defaultPopup.Hide();
            }, "", "", "", "", true, true, true, true);
        }

        private string GetTimeString()
        {
            // For example, GameTime 125.37 gives minutes 2, seconds 05 and tenths
            // FloorToInt(1253.7 % 10) = 3, displayed as 2:05 followed by 3 in a 70% size tag.
            var minutes = Mathf.FloorToInt(LeaderboardsManager.GameTime / 60).ToString(CultureInfo.InvariantCulture);
            var seconds = Mathf.FloorToInt(LeaderboardsManager.GameTime % 60).ToString("D2");
            var fraction = Mathf.FloorToInt((LeaderboardsManager.GameTime * 10) % 10).ToString();
            return $"{minutes}:{seconds}.<size=70%>{fraction:D2}</size>";
        }

        public void OpenSummary(Recipes.RecipeScoreData rh, Recipe r, int pointsScored, int personalBest = -1)
        {
            // GameState is tested as flags, so any state containing SuperhotMode hides the running
            // timer.
            if(LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.SuperhotMode))
            {
                animatedTimer.gameObject.SetActive(false);
            }

            summary.OpenWindow(rh, r, pointsScored, personalBest);
        }
    }
}
