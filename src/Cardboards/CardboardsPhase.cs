/*
 * Meal phases for cardboards; None is the zero value, so it is the default.
 */
namespace Cardboards {
    public enum CardboardsPhase
    {
        None,
        Breakfast,
        Dinner,
        Supper,
    }
}
