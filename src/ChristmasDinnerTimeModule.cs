/*
 * Counts the dinner time down from the configured game time, subtracting Time.deltaTime each
 * frame, and raises TimeReachedZero when it runs out. Initialize subscribes to the guests manager
 * and starts the countdown coroutine; putting all dishes stops it. The remaining time is saved
 * through a nested save pack and restored in AfterLoad via SetTime. The module registers with the
 * dinner manager and the save system in Awake and unregisters in Deinitialize, which OnDestroy
 * runs.
 */
using System.Collections;
using UnityEngine;

public class ChristmasDinnerTimeModule : MonoBehaviour, IChristmasDinnerModule, ISaveable
{
    public float CurrentTimeInSeconds { get; private set; }

    /// <summary>
    /// Set when the countdown coroutine starts; ChristmasDinnerTimeSoundModule waits for it before
    /// checking the time.
    /// </summary>
    public bool TimerStarted;

    public System.Action TimeReachedZero;

    private ChristmasDinnerGuestsManager GuestsManager => LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me?.ChristmasDinnerModules.Get<ChristmasDinnerGuestsManager>();

    public bool SaveInDefaultSave => false;

    public int SavePriority => 903;

    public void Initialize()
    {
        if (GuestsManager != null)
        {
            GuestsManager.OnPutAllChrsitmasDinnerDishes += HandleOnPutAllChrsitmasDinnerDishes;
        }

        // The coroutine runs synchronously up to its first yield, so if the time is already zero
        // or less, TimeReachedZero fires inside this call.
        StartCoroutine(TimeUpdateCoroutine());
    }

    public void Deinitialize()
    {
        if (GuestsManager != null)
        {
            GuestsManager.OnPutAllChrsitmasDinnerDishes -= HandleOnPutAllChrsitmasDinnerDishes;
        }

        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    public void SetDefaultData()
    {
        // GameTime is in minutes; 5 becomes 300 seconds.
        SetTime(ChristmasDinnerManager.ChristmasDinnerData.GameTime * 60);
    }

    public void SetTime(float timeInSeconds)
    {
        CurrentTimeInSeconds = timeInSeconds;
    }

    public ISavePack SaveYourself()
    {
        var save = new ChristmasDinnerTimeModuleSave();
        save.Set(this);
        return save;
    }

    private void Awake()
    {
        LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me?.RegisterChristmasDinnerModule<ChristmasDinnerTimeModule>(this);
        Game.SaveLoadManager.RegisterToSave(this);
    }

    private void OnDestroy()
    {
        Deinitialize();
    }

    private void HandleOnPutAllChrsitmasDinnerDishes(System.Collections.Generic.List<ChristmasDinnerDishData> dishes)
    {
        // Stopping every coroutine on this behaviour ends the countdown before TimeReachedZero can
        // fire.
        StopAllCoroutines();
    }

    private IEnumerator TimeUpdateCoroutine()
    {
        TimerStarted = true;

        while(CurrentTimeInSeconds > 0)
        {
            // Yielding before subtracting makes the first decrement happen on the next frame.
            yield return null;
            CurrentTimeInSeconds -= Time.deltaTime;
        }

        // Clamps overshoot: 0.01 s left minus a 0.016 s frame gives -0.006, stored as 0.
        CurrentTimeInSeconds = 0.0f;
        TimeReachedZero?.Invoke();
    }

    private class ChristmasDinnerTimeModuleSave : ISavePack
    {
        public float currentTimeInSeconds;

        public void Set(ChristmasDinnerTimeModule christmasDinnerTimeModule)
        {
            currentTimeInSeconds = christmasDinnerTimeModule.CurrentTimeInSeconds;
        }

        /// <summary>
        /// This pack has no binary part; it returns false with empty outputs.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(System.Collections.Generic.Dictionary<int, byte[]> data)
        {
            
        }

        public void BeforeSave()
        {
            
        }

        public void AfterLoad()
        {
            // Writes the loaded time into whichever time module is registered with the dinner
            // manager.
            LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me.ChristmasDinnerModules.Get<ChristmasDinnerTimeModule>().SetTime(currentTimeInSeconds);
        }
    }
}
