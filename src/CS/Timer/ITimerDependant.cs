/*
 * Implemented by components that expose the ITimer they rely on.
 */
namespace CS.Timer {
    public interface ITimerDependant {
        ITimer TimerComponent { get; }
    }
}
