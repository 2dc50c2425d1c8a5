/*
 * Drives the timer and star HUD for the PelneLor mode. Init subscribes to star, screen and
 * photo-mode events and starts a coroutine that waits for the tutorial and a delay, then updates
 * the timer from PelneLorManager.GameTime each frame. The game ends when the last star is
 * collected or when time runs out. EndGame then fires achievements, plays a sound and opens the
 * summary window. Other screens and photo mode fade the HUD out and back in through the shared
 * CanvasGroup.
 */
using System.Collections;
using CS.GUI;
using CS.GUI.ScreenUI;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

public class PelneLorUI : MonoBehaviour
{
    [Header("Animators")]
    [SerializeField] Animator timerAnim;
    [SerializeField] Animator starAnim;

    [Header("Internal Bindings")]
    [SerializeField] Text timerText;
    [SerializeField] Image timerBG;
    [SerializeField] CanvasGroup timeAndStarsFader;
    [SerializeField] GUIPelneLorSummary summaryWindow;
    [SerializeField] GUISlideShow tutorial;
    [SerializeField] GUIDishSummaryWithMistakes checkoutWindow;

    [Header("Settings")]
    [SerializeField] float uiRefreshStartDelay = 1.5f;
    [Header("Settings")]
    [SerializeField] float blinkMoment = 60f;
    [SerializeField] float blinkMomentMin = 57f;

    private Coroutine uiLoop;
    /// <summary>
    /// Counts down the last seconds that get a pulse: at 3, 2 and 1 seconds left, the Pulse trigger
    /// fires once each.
    /// </summary>
    int pulseCounter = 3;

    public static PelneLorUI Me { get; private set; }
    public static bool TutorialAtStart { get; set; }

    public GUIDishSummaryWithMistakes CheckoutWindow { get => checkoutWindow; }

    /// <summary>
    /// Keeps the first instance as Me; any later copy destroys its own GameObject before it can
    /// overwrite Me.
    /// </summary>
    void Awake() {
        if (Me != null) {
            Destroy(gameObject);
            return;
        }
        Me = this;
    }

    /// <summary>
    /// Starts the HUD; every subscription made here is removed in OnDestroy.
    /// </summary>
    public void Init() {
        if (timerText != null)
            timerText.gameObject.SetActive(true);

        StarsController.OnGetStar += StarCollected;
        ScreenGUI.OnOpen += FadeOutTimeAndStars;
        ScreenGUI.OnClose += FadeInTimeAndStars;
        PhotoModeEffects.OnTurnOn += FadeOutTimeAndStars;
        PhotoModeEffects.OnTurnOff += FadeInTimeAndStars;
        uiLoop = StartCoroutine(UIUpdate());
    }

    void OnDestroy() {
        StarsController.OnGetStar -= StarCollected;
        ScreenGUI.OnOpen -= FadeOutTimeAndStars;
        ScreenGUI.OnClose -= FadeInTimeAndStars;
        PhotoModeEffects.OnTurnOn -= FadeOutTimeAndStars;
        PhotoModeEffects.OnTurnOff -= FadeInTimeAndStars;
    }

    IEnumerator UIUpdate() {
        if (TutorialAtStart)
            ShowTutorial();

        // Polls each frame until the tutorial window is inactive; only then do the delay and the
        // intro triggers run.
        while (tutorial.gameObject.activeInHierarchy)
            yield return null;

        yield return new WaitForSeconds(uiRefreshStartDelay);

        timerAnim.SetTrigger("Intro");
        starAnim.SetTrigger("Intro");

        while (true) {
            if (PelneLorManager.GameTime > 0) {
                if (timerText != null)
                    timerText.text = GetTime();

                // Whole seconds left, so 59.7 becomes 59 and the exact comparisons below match for
                // every frame within that second.
                float time = Mathf.Floor(PelneLorManager.GameTime);
                // Blink is set on only while the floored time equals blinkMoment and set off once
                // it is at or below blinkMomentMin; between those values it keeps its last state.
                if (time == blinkMoment)
                    timerAnim.SetBool("Blink", true);
                else if (time <= blinkMomentMin)
                    timerAnim.SetBool("Blink", false);

                // Between 60 and 30 seconds the background alpha rises linearly: at 45 it is 1 -
                // 15/30 = 0.5.
                if (time <= 60 && time > 30) {
                    float alpha = 1 - ((time - 30) / 30);
                    timerBG.color = new Color(1, 1, 1, alpha);
                }

                // Since pulseCounter drops after each pulse, each second pulses once rather than
                // on every frame of that second.
                if (time <= 30 && pulseCounter > 0 && time == pulseCounter) {
                    timerBG.color = Color.white;
                    timerAnim.SetTrigger("Pulse");
                    pulseCounter--;
                }

            } else {
                // At zero or below, shows 0:00, hides the HUD, ends the game and stops the loop.
                if (timerText != null)
                    timerText.text = "0:00";
                FadeOutTimeAndStars();
                OnGameTimeEnded();
                yield break;
            }

            yield return null;
        }
    }

    public string GetTime() {
        // Minutes are floored and seconds are the whole-second remainder padded to two digits, so
        // 125.4 gives 2:05.
        string time = Mathf.Floor(PelneLorManager.GameTime / 60) + ":" + (Mathf.FloorToInt(PelneLorManager.GameTime) % 60).ToString("D2");
        return time;
    }

    public void ShowTutorial() {
        timeAndStarsFader.alpha = 0;
        // The HUD stays hidden until the callback passed to OpenWindow sets its alpha back to 1.
        tutorial.OpenWindow(() => { timeAndStarsFader.alpha = 1; }, null, true);
    }

    public void EndGame(bool win) {
        AchievementsManager.Me.ExecuteEvent(win ? AchievementsManager.Action.WinFN : AchievementsManager.Action.LoseFN);
        if(win)StarConditionChecker();
        PlayEndGameSound(win);
        timeAndStarsFader.alpha = 0;
        // The first callback quits to the menu's game modes with PelneLor selected; the second
        // refreshes the star counter, shows the HUD and plays Full.
        summaryWindow.ShowSummary(
            win, StarsController.Me.MyEarnedStar, StarsController.MaxStars, PelneLorManager.GameTime,
            () => {
                GUIKitchen.Me.QuitToMenu(() => {
                    GUIMenu.Me.OpenGameModes();
                    GUIMenu.Me.GameModesUI.CheckIfGameModeIsSelected(GameState.PelneLor);
                });
            },
            () => {
                StarsController.Me.RefreshCounter();
                timeAndStarsFader.alpha = 1;
                starAnim.SetTrigger("Full");
            }
        );
    }

    void StarConditionChecker() {
        // A StarPickUpCount of zero raises StarOnlyDishes; any pickups raise StarGather.
        if (StarsController.Me.StarPickUpCount == 0)
            AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.StarOnlyDishes);
        else
            AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.StarGather);
    }

    void PlayEndGameSound(bool win) {
        if (win)
            MasterAudio.PlaySound("SFX_PelnelorWin");
        else
            MasterAudio.PlaySound("SFX_PelnelorLose");
    }

    void StarCollected() {
        // Reaching MaxStars ends the game as a win at once; Collected plays either way.
        if (StarsController.Me.MyEarnedStar == StarsController.MaxStars)
            EndGame(true);

        starAnim.SetTrigger("Collected");
    }

    void OnGameTimeEnded() {
        // Time running out counts as a win only if earned stars reached MaxStars.
        EndGame(StarsController.Me.MyEarnedStar >= StarsController.MaxStars);
    }

    void FadeInTimeAndStars() => ToggleTimeAndStars(true, 0.15f);

    void FadeOutTimeAndStars() => ToggleTimeAndStars(false, 0.15f);

    /// <summary>
    /// A duration of 0 sets the alpha at once; otherwise the fade runs on Game.Coroutines, not on
    /// this component.
    /// </summary>
    public void ToggleTimeAndStars(bool active, float duration = 0) {
        if (duration == 0) {
            timeAndStarsFader.alpha = active ? 1 : 0;
            return;
        }

        Game.Coroutines.StartCoroutine(TimeAndStarsFade(active ? 1 : 0, duration));
    }

    /// <summary>
    /// Uses unscaled time, so the fade also runs when timeScale is 0.
    /// </summary>
    IEnumerator TimeAndStarsFade(float toAlpha, float duration) {
        float startAlpha = timeAndStarsFader.alpha;
        float startTime = Time.unscaledTime;
        float endTime = startTime + duration;

        while (Time.unscaledTime < endTime) {
            yield return null;

            // On the last frame InverseLerp clamps t to 1, so the alpha ends exactly at toAlpha.
            float t = Mathf.InverseLerp(startTime, endTime, Time.unscaledTime);
            timeAndStarsFader.alpha = Mathf.Lerp(startAlpha, toAlpha, t);
        }
    }
}
