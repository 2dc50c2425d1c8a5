/*
 * Describes a timed subtitle entry by its LocId, its appearance time and its duration, both as
 * floats.
 */
namespace CS.GUI {
    public interface ISubtitleEntry {
        string LocId { get; }
        float AppearanceTime { get; }
        float Duration { get; }
    }
}
