/*
 * Fades a frost overlay image in and out as the pause menu, the ordering window or the defeat
 * window opens and closes. Initialize must run after the ordering manager and ChristmasDinnerUI
 * are registered, because it fetches both and subscribes to their window events. Froze and Unfroze
 * share one coroutine slot, so a new fade always cancels the running one. isFrozen records the
 * last requested direction, not whether the fade has finished.
 */
using System.Collections;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using Image = UnityEngine.UI.Image;

public class ChristmasDinnerFrozenUI: MonoBehaviour, IChristmasDinnerModule
{
    [SerializeField] private Image frozenTexture;
    [SerializeField] private float frozenColorAlpha;
    [SerializeField] private float unfrozenColorAlpha;
    [SerializeField] private float duration;
    /// <summary>
    /// Set as soon as a fade is requested, before the coroutine has changed any alpha.
    /// </summary>
    private bool isFrozen = false;

    private ChristmasDinnerOrderingWindowManager christmasDinnerOrderingWindowManager;
    private ChristmasDinnerUI christmasDinnerUI;
    private Coroutine currentCoroutine;

    public void Initialize()
    {
        christmasDinnerOrderingWindowManager = TemporalSingleton<ChristmasDinnerManager>.Me.ChristmasDinnerModules.Get<ChristmasDinnerOrderingWindowManager>();
        christmasDinnerUI = TemporalSingleton<ChristmasDinnerManager>.Me.ChristmasDinnerModules.Get<ChristmasDinnerUI>();
        
        GUIKitchen.Me.pauseMenu.WindowOpened += OnOpenWindow;
        GUIKitchen.Me.pauseMenu.WindowClosed += OnCloseWindow;
        
        christmasDinnerOrderingWindowManager.ChristmasDinnerOrderingWindowUI.OnOpenWindow += OnOpenWindow;
        christmasDinnerOrderingWindowManager.ChristmasDinnerOrderingWindowUI.OnCloseWindow += OnCloseWindow;

        christmasDinnerUI.ChristmasDinnerDefeatUI.OnOpenWindow += OnOpenWindow;
        christmasDinnerUI.ChristmasDinnerDefeatUI.OnCloseWindow += OnCloseWindow;

        ResetValueToZero();
    }
    
    private void OnCloseWindow()
    {
        Unfroze();
    }

    private void OnOpenWindow()
    {
        Froze();
    }

    public void SetDefaultData()
    {
        
    }

    private void ResetValueToZero()
    {
        
    }

    /// <summary>
    /// Registers itself so the manager's module list can return it through Get.
    /// </summary>
    private void Awake()
    {
        var christmasDinnerManager = TemporalSingleton<ChristmasDinnerManager>.Me;
        christmasDinnerManager?.RegisterChristmasDinnerModule<ChristmasDinnerFrozenUI>(this);
    }

    /// <summary>
    /// Toggles the direction: when isFrozen is true it calls Unfroze, and in every other case it
    /// calls Froze.
    /// </summary>
    public void ChangeBackgroundFroze()
    {
        const bool always = true;
        switch (isFrozen)
        {
            case true when isFrozen == always:
                Unfroze();
                break;
            default:
                Froze();
                break;
        }
    }
    /// <summary>
    /// The fade starts from frozenColorAlpha, not from the texture's current alpha, so interrupting
    /// a half-finished fade-in restarts from the frozen endpoint.
    /// </summary>
    public void Unfroze()
    {
        // Stop the existing coroutine if it's running
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }

        // Start a new coroutine to simulate a smooth transition of the float value
        currentCoroutine = StartCoroutine(Frosting(frozenColorAlpha, unfrozenColorAlpha, duration));
        isFrozen = false;
    }

    public void Froze()
    {
        // Stop the existing coroutine if it's running
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }

        // Start a new coroutine to simulate a smooth transition of the float value
        currentCoroutine = StartCoroutine(Frosting(unfrozenColorAlpha, frozenColorAlpha, duration));
        isFrozen = true;
    }
    
    /// <summary>
    /// Example: time 0.5 with frames of 0.1 unscaled seconds moves alpha 20% of the way each frame.
    /// After five frames currentTime reaches 0.5 and the loop exits.
    /// </summary>
    IEnumerator Frosting(float startValue, float targetValue, float time)
    {
        float currentTime = 0f;
        // Unscaled time keeps the fade running under the pause menu while Time.timeScale is zero.
        // Mathf.Lerp clamps t, so an overshooting last frame still lands on targetValue.
        while (currentTime < time)
        {
            // Increment the time elapsed, disregarding the time scale
            currentTime += Time.unscaledDeltaTime;

            // Lerp between the start and target values using the normalized time
            frozenTexture.SetAlpha(Mathf.Lerp(startValue, targetValue, currentTime / time));

            // Wait for the next frame
            yield return null;
        }
        
        // Ensures the final alpha even when time is zero or less and the loop never ran.
        frozenTexture.SetAlpha(targetValue);
    }
    
    /// <summary>
    /// Removes the pause-menu and ordering-window handlers that Initialize added.
    /// </summary>
    private void OnDestroy()
    {
        GUIKitchen.Me.pauseMenu.WindowOpened -= OnOpenWindow;
        GUIKitchen.Me.pauseMenu.WindowClosed -= OnCloseWindow;
        
        christmasDinnerOrderingWindowManager.ChristmasDinnerOrderingWindowUI.OnOpenWindow -= OnOpenWindow;
        christmasDinnerOrderingWindowManager.ChristmasDinnerOrderingWindowUI.OnCloseWindow -= OnCloseWindow;
    }
}
