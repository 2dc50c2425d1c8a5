/*
 * Moves a day through prepare, start and end calls, raising events when the day starts, when its
 * ending process begins, and when it ends.
 */
using System;
using Initialization;

public interface IDayFlowService : IInitializable
{
    event Action DayStarted;

    event Action StartDayEndingProcess;

    event Action DayEnded;

    bool DuringNextDayCoroutine { get; }

    void PrepareDay();

    void StartDay();

    void EndDay();
}
