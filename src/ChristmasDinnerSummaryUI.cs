/*
 * End-of-dinner results window. Opening it closes the kitchen box window, shows the dinner score
 * and total leaderboard score, wires Restart, Exit and Leaderboards, fills one guest row per dish
 * score, freezes via ChristmasDinnerFrozenUI and focuses Exit. Restart and Exit are forwarded to
 * the ChristmasDinnerUI module fetched at open time, passing this window. The buttons and guest
 * rows are exposed so the complaints popup can switch off their navigation while it is shown.
 */
using BC.GamingPlatforms;
using CS.GUI;
using DarkTonic.MasterAudio;
using Rewired;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChristmasDinnerSummaryUI : GUIGenericWindow
{
    public List<ChristmasDinnerGuestSummaryUI> guestWindows;

    public Button RestartButton => restartButton;
    public Button ExitButton => exitButton;
    public Button LeaderboardsButton => leaderboardsButton;

    [SerializeField] private TextMeshProUGUI dinnerScoreValueText;
    [SerializeField] private TextMeshProUGUI totalScoreValueText;
    [SerializeField] private Button restartButton;
    [SerializeField] private Button exitButton;
    [SerializeField] private Button leaderboardsButton;
    [SerializeField] private ChristmasDinnerGuestComplaintsUI guestComplaints;

    private ChristmasDinnerUI christmasDinnerUI;

    public void OpenWindow(float finalScore, int totalLeaderboardScore, List<ChristmasDinnerDishScoreData> dishScores)
    {
        GUIKitchen.Me.boxOfStuff.CloseWindow();
        base.OpenWindow();

        // Fetched on each open; if it is null, Restart and Exit do nothing.
        christmasDinnerUI = LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me?.ChristmasDinnerModules?.Get<ChristmasDinnerUI>();

        InitializeScores(finalScore, totalLeaderboardScore);

        InitializeButtons();

        InitializeGuestWindows(dishScores);

        LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me?.ChristmasDinnerModules?.Get<ChristmasDinnerFrozenUI>()?.Froze();

        // Exit is focused first and also becomes the default element below, so closing the
        // complaints popup returns focus here.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(exitButton.gameObject);

        // Unsubscribed in CloseWindow.
        Game.Input.OnControllerChanged += MeOnOnControllerChanged;
        Game.Input.DefaultElementToSelect = exitButton.gameObject;
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
    }

    private void MeOnOnControllerChanged(ControllerType controllerType)
    {
        if (controllerType == ControllerType.Joystick)
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(exitButton.gameObject);
        }
    }

    private void InitializeScores(float finalScore, int totalLeaderboardScore)
    {
        // Uses default float formatting, so a score of 87.5 shows as "87.5".
        dinnerScoreValueText.text = finalScore.ToString();
        totalScoreValueText.text = totalLeaderboardScore.ToString();
    }

    private void InitializeButtons()
    {
        // Clearing first keeps reopening the window from adding duplicate handlers.
        restartButton.onClick.RemoveAllListeners();
        exitButton.onClick.RemoveAllListeners();
        leaderboardsButton.onClick.RemoveAllListeners();

        restartButton.onClick.AddListener(Restart);
        exitButton.onClick.AddListener(Exit);
        leaderboardsButton.onClick.AddListener(OpenLeaderboards);
    }

    private void Restart()
    {
        christmasDinnerUI?.Restart(this);
    }

    private void Exit()
    {
        christmasDinnerUI?.Exit(this);
    }

    private void InitializeGuestWindows(List<ChristmasDinnerDishScoreData> dishScores)
    {
        // Rows beyond the number of dishes are hidden and dishes beyond the number of rows are
        // ignored; with 4 rows and 3 dishes, rows 0–2 are filled and row 3 is hidden.
        for(int i = 0; i < guestWindows.Count; i++)
        {
            if(dishScores.Count <= i)
            {
                guestWindows[i].gameObject.SetActive(false);
                continue;
            }

            guestWindows[i].gameObject.SetActive(true);
            guestWindows[i].Initialize(dishScores[i], guestComplaints);
        }
    }

    private void OpenLeaderboards()
    {
        // Opens the platform's native leaderboard screen for the Christmas leaderboard.
        GamingPlatformManager.Leaderboards.ShowNativeLeaderboardUi(LeaderboardsManager.christmasLeaderboardName);
    }
}
