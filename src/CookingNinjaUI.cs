/*
 * Drives the Cooking Ninja minigame's score texts and a single shared popup, which serves as the
 * pause, game-over and tutorial screens. The object destroys itself unless the game is in the
 * Sandbox state. A caller must pass restart and resume callbacks through InjectHandlers before
 * showing the game-over or pause screen, because those screens hand the stored delegates to the
 * popup as the accept action. The exit button on both screens closes the current context. The
 * tutorial screen instead takes its accept and cancel actions directly from the caller.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using LanleTix;
using CS.GUI.Popups;

public class CookingNinjaUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI currentScoreText;
    [SerializeField] private TextMeshProUGUI bestScoreText;

    [SerializeField] private GUIPopup popup;

    private const string BEST_SCORE_LKEY = "cookingninja_bestscore";
    private const string PAUSE_TITLE_LKEY = "cookingninja_pause_title";
    private const string GAMEOVER_TITLE_LKEY = "cookingninja_gameover_title";
    private const string GAMEOVER_DESCRIPTION_LKEY = "cookingninja_gameover_description";

    private const string BUTTON_EXIT_LKEY = "cookingninja_exit_button";
    private const string BUTTON_ACCEPT_PAUSE_LKEY = "cookingninja_resume_button";
    private const string BUTTON_ACCEPT_GAMEOVER_LKEY = "cookingninja_play_again";

    private const string TUTORIAL_TITLE_LKEY = "cookingninja_tutorial_title";
    private const string TUTORIAL_DESCRIPTION_LKEY = "cookingninja_tutorial_description";
    private const string TUTORIAL_ACCEPT_LKEY = "cookingninja_tutorial_accept";

    /// <summary>
    /// These are set only by InjectHandlers. Until then they are null, and the popup receives null
    /// as the accept action.
    /// </summary>
    private Action notifyStrategyThatRestart;
    private Action notifyStrategyThatResume;

    private void Awake()
    {
        // Destroy is deferred to the end of the frame, so other scripts can still reach this
        // object during the frame in which it is removed.
        if (Singleton<GameManager>.Me.GameState != GameState.Sandbox)
            Destroy(gameObject);
    }

    public void HidePopupScreen()
    {
        popup.Hide();
    }

    public void ShowGameOverScreen()
    {
        popup.Show(
            Localization.Get(GAMEOVER_TITLE_LKEY),
            Localization.Get(GAMEOVER_DESCRIPTION_LKEY),
            Localization.Get(BUTTON_ACCEPT_GAMEOVER_LKEY),
            Localization.Get(BUTTON_EXIT_LKEY),
            notifyStrategyThatRestart,
            () => Singleton<ContextStrategyController>.Me.CloseCurrentContext(),
            "", "", "", "", 
            true, true, true, true);
    }

    public void ShowPauseScreen()
    {
        popup.Show(
            Localization.Get(PAUSE_TITLE_LKEY),
            string.Empty,
            Localization.Get(BUTTON_ACCEPT_PAUSE_LKEY),
            Localization.Get(BUTTON_EXIT_LKEY),
            notifyStrategyThatResume,
            () => Singleton<ContextStrategyController>.Me.CloseCurrentContext(),
            "", "", "", "", 
            true, true, true, true);
    }

    public void ShowTutorialScreen(Action onAccepted, Action onCancelled)
    {
        popup.Show(
            Localization.Get(TUTORIAL_TITLE_LKEY),
            Localization.Get(TUTORIAL_DESCRIPTION_LKEY),
            Localization.Get(TUTORIAL_ACCEPT_LKEY),
            Localization.Get(BUTTON_EXIT_LKEY),
            onAccepted,
            onCancelled,
            "", "", "", "", 
            true, true, true, true);
    }

    public void ShowScoreUI()
    {
        // The score GameObjects are toggled rather than the text values, so Refresh still updates
        // the texts while they are hidden.
        bestScoreText.gameObject.SetActive(true);
        currentScoreText.gameObject.SetActive(true);
    }

    public void HideScoreUI()
    {
        bestScoreText.gameObject.SetActive(false);
        currentScoreText.gameObject.SetActive(false);
    }

    public void Refresh(int current, int best)
    {
        currentScoreText.text = current.ToString();
        // The localized text is used as a format pattern whose {0} placeholder receives best. A
        // pattern without that placeholder shows no number.
        bestScoreText.text = string.Format(Localization.Get(BEST_SCORE_LKEY), best);
    }

    public void InjectHandlers(Action restartHandler, Action resumeHandler)
    {
        notifyStrategyThatRestart = restartHandler;
        notifyStrategyThatResume = resumeHandler;
    }
}
