/*
 * Top-level game service exposing the time and day-flow services.
 */
using Initialization;
public interface IGameService : IInitializable
{
    ITimeService Time { get; }

    IDayFlowService DayFlow { get; }
}
