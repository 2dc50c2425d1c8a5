/*
 * Ladle fill levels, from Full (0) down to Empty (4).
 */
namespace Pizza.Decoration {
    public enum LadleCapacity
    {
        Full,
        NearlyFull,
        Half,
        HearlyEmpty,
        Empty
    }
}
