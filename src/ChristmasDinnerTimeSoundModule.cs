/*
 * Plays a countdown sound once when the dinner timer, after it has started, falls below
 * TimeLeftToActivate seconds. Update polls the time module's TimerStarted and CurrentTimeInSeconds
 * every frame.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class ChristmasDinnerTimeSoundModule : MonoBehaviour, IChristmasDinnerModule
{
    [Header("Final countdown")]
    public string CountdownSoundName = "SFX_PelnelorCountdown";
    public float TimeLeftToActivate = 10;
    /// <summary>
    /// Never reset here, so the sound plays at most once per component lifetime.
    /// </summary>
    private bool SoundPlayed;

    private void Awake()
    {
        LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me?.RegisterChristmasDinnerModule<ChristmasDinnerTimeSoundModule>(this);
    }

    public void Initialize()
    {

    }

    private void Update()
    {
        if(!LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me.ChristmasDinnerModules.Get<ChristmasDinnerTimeModule>().TimerStarted)
        {
            return;
        }
        TryPlayCountdownSound();
    }

    public void Deinitialize()
    {

    }

    public void SetDefaultData()
    {
        
    }

    private void TryPlayCountdownSound()
    {
        // The comparison is strict: with the default 10, nothing plays at exactly 10.0 seconds,
        // but it plays at 9.98.
        if (TimeLeftToActivate > LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me.ChristmasDinnerModules.Get<ChristmasDinnerTimeModule>().CurrentTimeInSeconds && !SoundPlayed)
        {
            MasterAudio.PlaySound(CountdownSoundName);
            SoundPlayed = true;
        }
    }
}
