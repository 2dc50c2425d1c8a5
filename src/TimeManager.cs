using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Service interface for time service
/// </summary>
public abstract class TimeManager : ITimeService, Initialization.IInitializable, ISaveable
{
    public event Action OnNormalDayStart;

    /// <summary>
    /// Handlers per event type. They are changed only through the queue, so registering from inside
    /// a handler does not break the loop in progress.
    /// </summary>
    private Dictionary<TimeEventType, List<Action<ITimeService>>> TimeEvents =
        new Dictionary<TimeEventType, List<Action<ITimeService>>>();

    private Queue<TimeEventModificationData> TimeEventModificationQueue = new Queue<TimeEventModificationData>();

    /// <summary>
    /// Hour number in one day
    /// </summary>
    public int Hour { get; protected set; }

    /// <summary>
    /// Minute number in one hour
    /// </summary>
    public int Minute { get; protected set; }

    /// <summary>
    /// Second number in one minute
    /// </summary>
    public int Second { get; protected set; }

    /// <summary>
    /// Interface version of timeRunning field
    /// </summary>
    [field: HideInInspector]
    public bool timeRunning { get; set; } = true;

    public bool Initialized { get; private set; }

    public virtual bool SaveInDefaultSave => true;

    public int SavePriority => 0;

    /// <summary>
    /// Registers for saving and marks itself initialized only after the subclass has finished
    /// initializing, which may be asynchronous.
    /// </summary>
    public void Initialize(Action initialized)
    {
        InitializeInternal(() =>
        {
            Game.SaveLoadManager.RegisterToSave(this);
            Initialized = true;
            initialized?.Invoke();
        });
    }

    protected virtual void InitializeInternal(Action initialized)
    {
        initialized?.Invoke();
    }

    public virtual void Deinitialize()
    {
        Game.SaveLoadManager.UnregisterFromSave(this);
        Initialized = false;
    }

    /// <summary>
    /// Only hours and minutes are saved; seconds restart after loading.
    /// </summary>
    public ISavePack SaveYourself()
    {
        var timeManagerSave = CreateSaveInstance();
        timeManagerSave.Hours   = Hour;
        timeManagerSave.Minutes = Minute;
        return timeManagerSave;
    }

    /// <summary>
    /// Updates fields and raises events according to TimeSpan parameter
    /// </summary>
    /// <param name="hour">TimeSpan to update ingame time to.
    /// It can be used as simple DateTimeInGame structure.
    /// Only time-related fields are used</param>
    protected void UpdateEvents(TimeSpan hour)
    {
        // The checks are nested: a change of a larger unit also counts as a change of every smaller
        // unit, so their events are raised too. Events are raised from largest to
        // smallest unit, but NextDay comes before NextHour.
        if (Second != hour.Seconds || Minute != hour.Minutes || Hour != hour.Hours)
        {
            Second = hour.Seconds;

            if (Minute != hour.Minutes || Hour != hour.Hours)
            {
                Minute = hour.Minutes;

                if (Hour != hour.Hours)
                {
                    var prevHour = Hour;
                    Hour = hour.Hours;

                    // The hour going down, for example from 23 to 0, is treated as a new day.
                    if (Hour < prevHour)
                    {
                        Raise(TimeEventType.NextDay);
                    }

                    Raise(TimeEventType.NextHour);
                }

                Raise(TimeEventType.NextMinute);
            }

            Raise(TimeEventType.NextSecond);
        }
    }

    /// <inheritdoc/>
    public virtual void ApplySaveData(TimeManagerSave timeManagerSave)
    {
    }

    /// <inheritdoc/>
    public virtual void PrepareNextDay()
    {
    }

    /// <inheritdoc/>
    public virtual void StartDay()
    {
    }

    /// <inheritdoc/>
    public virtual void SkipToNextDayPhase()
    {
    }

    /// <inheritdoc/>
    public virtual void UpdateDayTime(float timeInRealSecondsSinceLastCheck)
    {
    }

    /// <inheritdoc/>
    public virtual string GetHourMinuteString()
    {
        // Example: 9 hours and 5 minutes give "09:05".
        return string.Format("{0:D2}:{1:D2}", Hour, Minute);
    }

    /// <inheritdoc/>
    public void Register(TimeEventType type, Action<ITimeService> action)
    {
        var modificationData = new TimeEventModificationData();
        {
            modificationData.Type = type;
            modificationData.Action = action;
            modificationData.IsRegisterModification = true;
        };
        TimeEventModificationQueue.Enqueue(modificationData);
    }

    /// <inheritdoc/>
    public void Unregister(TimeEventType type, Action<ITimeService> action)
    {
        var modificationData = new TimeEventModificationData();
        {
            modificationData.Type = type;
            modificationData.Action = action;
            modificationData.IsRegisterModification = false;
        };
        TimeEventModificationQueue.Enqueue(modificationData);
    }

    /// <summary>
    /// Activates event of a certain type
    /// </summary>
    /// <param name="type">Event type</param>
    /// <returns>Returns true if any event was activated</returns>
    protected bool Raise(TimeEventType type)
    {
        // Pending registrations are applied before looking up handlers.
        UpdateTimeEventsCollection();

        List<Action<ITimeService>> actions = null;
        if (TimeEvents.TryGetValue(type, out actions))
        {
            foreach (var action in actions)
            {
                // A handler that throws stops the remaining handlers for this event.
                action(this);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// For debug only
    /// </summary>
    protected void UpdateAllRegisteredEvents()
    {
        Raise(TimeEventType.NextSecond);
        Raise(TimeEventType.NextHour);
        Raise(TimeEventType.NextMinute);
    }

    protected virtual TimeManagerSave CreateSaveInstance()
    {
        return new TimeManagerSave();
    }

    protected void InvokeOnNormalDayStart()
    {
        OnNormalDayStart?.Invoke();
    }

    private void UpdateTimeEventsCollection()
    {
        while (TimeEventModificationQueue.Count > 0)
        {
            ModifyTimeEvents(TimeEventModificationQueue.Dequeue());
        }
    }

    private void ModifyTimeEvents(TimeEventModificationData modificationData)
    {
        List<Action<ITimeService>> actions = null;
        if (modificationData.IsRegisterModification)
        {
            if (!TimeEvents.TryGetValue(modificationData.Type, out actions))
            {
                actions = new List<Action<ITimeService>>();
                TimeEvents[modificationData.Type] = actions;
            }

            // Registering the same delegate twice keeps a single entry.
            if (!actions.Contains(modificationData.Action))
            {
                actions.Add(modificationData.Action);
            }
        }
        else
        {
            // Removing a handler that was never registered does nothing.
            if (TimeEvents.TryGetValue(modificationData.Type, out actions) && actions.Contains(modificationData.Action))
            {
                actions.Remove(modificationData.Action);
            }
        }
    }
    
    /// <summary>
    /// Class to avoid concurrent modification during loop
    /// </summary>
    private class TimeEventModificationData
    {
        public TimeEventType Type { get; set; }
        public Action<ITimeService> Action { get; set; }
        public bool IsRegisterModification { get; set; }
    }

    public class TimeManagerSave : ISavePack
    {
        public int Hours;
        public int Minutes;

        public virtual void AfterLoad()
        {
            // Loading restores the time through the current game's time service, not through the
            // instance that saved it.
            Game.CurrentGameService.Time.ApplySaveData(this);
        }

        public virtual void BeforeSave()
        {
        }
        
        /// <summary>
        /// This save has no binary part: it always reports none, with the id set to Int32.MinValue.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id   = Int32.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }

    }
}
