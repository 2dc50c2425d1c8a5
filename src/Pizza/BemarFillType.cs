/*
 * Ways a bemar is filled; Regular is the zero value, so it is the default.
 */
namespace Pizza {
    public enum BemarFillType
    {
        Regular,
        Laddle,
        SushiOke,
        RiceCooker
    }
}
