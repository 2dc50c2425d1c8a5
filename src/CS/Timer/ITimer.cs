/*
 * Timer that exposes its remaining time as a float and an OnEnd event that takes no arguments.
 */
namespace CS.Timer {
    public interface ITimer
    {
        event System.Action OnEnd;

        float RemainingTime { get; }
    }
}
