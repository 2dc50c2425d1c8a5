/*
 * Phases of a pizza day; PizzaTime is the zero value, so it is the default.
 */
namespace Pizza {
    public enum PizzaDayPhase
    {
        PizzaTime,
        PizzaOverTime,
        FreeTime
    };
}
