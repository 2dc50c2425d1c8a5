/*
 * Central dinner UI module. Initialize opens the tutorial and/or perk selection as
 * ChristmasDinnerData asks, starts the timer display, and opens the defeat window when the time
 * module reports zero. Restart and Exit are shared confirmation flows that any GUIGenericWindow
 * can call, passing itself so it is closed before the game quits to the menu.
 */
using System.Collections.Generic;
using CS.GUI;
using DarkTonic.MasterAudio;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using LanleTix;

public class ChristmasDinnerUI : MonoBehaviour, IChristmasDinnerModule
{
    [SerializeField] private GUISlideShow tutorial;
    [SerializeField] private GUISlideShow perks;
    [SerializeField] private ChristmasDinnerSummaryUI summary;
    [SerializeField] private ChristmasDinnerDefeatUI defeat;
    [SerializeField] private ChristmasDinnerTimerUI timerUI;

    /// <summary>
    /// Exposed so other modules, such as the frost overlay, can subscribe to the defeat window's
    /// open and close events.
    /// </summary>
    public ChristmasDinnerDefeatUI ChristmasDinnerDefeatUI => defeat;

    private void Awake()
    {
        var christmasDinnerManager = TemporalSingleton<ChristmasDinnerManager>.Me;
        christmasDinnerManager?.RegisterChristmasDinnerModule<ChristmasDinnerUI>(this);
    }

    public void Initialize()
    {
        // When both flags are set, perk selection opens only after the tutorial, through the
        // callback in ShowTutorial.
        if (ChristmasDinnerManager.ChristmasDinnerData.ShowTutorial)
        {
            ShowTutorial();
        }
        else if (ChristmasDinnerManager.ChristmasDinnerData.ShowPerkSelection)
        {
            perks.OpenWindow();
        }

        timerUI?.gameObject.SetActive(true);
        timerUI?.Initialize();
        
        // Needs the time module to be registered already; otherwise Get yields nothing to
        // subscribe to.
        TemporalSingleton<ChristmasDinnerManager>.Me.ChristmasDinnerModules.Get<ChristmasDinnerTimeModule>().TimeReachedZero += ShowDefeatUI;
    }

    public void SetDefaultData()
    {
    }

    public void ShowSummary(float finalScore, int totalLeaderboardScore, List<ChristmasDinnerDishScoreData> dishScores)
    {
        summary.OpenWindow(finalScore, totalLeaderboardScore, dishScores);
    }

    /// <summary>
    /// On yes, closes the calling window and quits to the menu. From there it starts a new dinner
    /// in the same kitchen with the same game time and guest count, but with tutorial and perk
    /// selection forced on. No only hides the popup.
    /// </summary>
    public void Restart(GUIGenericWindow window)
    {
        GUIKitchen.Me.defaultPopup.Show(
            "",
            Localization.Get("christmas_restart"),
            Localization.Get("menu_yes"),
            Localization.Get("menu_no"),
            () =>
            {
                window.CloseWindow();
                GUIKitchen.Me.QuitToMenu(() =>
                {
                    var gameTime = ChristmasDinnerManager.ChristmasDinnerData.GameTime;
                    var guestsNumber = ChristmasDinnerManager.ChristmasDinnerData.GuestsNumber;
                    const bool showTutorial = true;
                    const bool showPerkSelection = true;
                    
                    var christmasDinnerData = new ChristmasDinnerData(gameTime, guestsNumber, showTutorial, showPerkSelection);
                    GameManager.Me.StartChristmasDinner(GameManager.Me.KitchenID, christmasDinnerData); 
                });
            },
            () => { GUIKitchen.Me.defaultPopup.Hide(); }
        );
    }

    /// <summary>
    /// On yes, closes the calling window and, after quitting to the menu, opens the game modes
    /// screen with the dinner mode selected.
    /// </summary>
    public void Exit(GUIGenericWindow window)
    {
        GUIKitchen.Me.defaultPopup.Show(
            "",
            Localization.Get("lb_exit_confirm"),
            Localization.Get("menu_yes"),
            Localization.Get("menu_no"),
            () =>
            {
                window.CloseWindow();
                GUIKitchen.Me.QuitToMenu(() =>
                {
                    GUIMenu.Me.OpenGameModes();
                    GUIMenu.Me.GameModesUI.CheckIfGameModeIsSelected(GameState.ChristmasDinner);
                });
            },
            () => { GUIKitchen.Me.defaultPopup.Hide(); }
        );
    }

    private void ShowPerks()
    {
        perks.OpenWindow();
    }
    
    private void ShowTutorial()
    {
        if (ChristmasDinnerManager.ChristmasDinnerData.ShowPerkSelection)
        {
            tutorial.OpenWindow(ShowPerks);
            return;
        }
        
        tutorial.OpenWindow();
    }
    
    private void ShowDefeatUI()
    {
        defeat.OpenWindow();
    }
}
