/*
 * Forms of bemar contents; None is the fifth member, so the zero default is Sliced, not None.
 */
namespace Pizza {
    public enum BemarInsidesType {
        Sliced,
        Sauce,
        Grated,
        Whole,
        None,
        Custom
    }
}
