/*
 * Size of bemar contents; Undefined is the zero value, so it is the default.
 */
namespace Pizza {
    public enum BemarInsidesSize
    {
        Undefined,
        Small,
        Normal
    }
}
