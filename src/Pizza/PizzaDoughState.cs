/*
 * Dough states; Pulp is the zero value, so it is the default, and Uncalculated is the last member.
 */
namespace Pizza {
    public enum PizzaDoughState {
        Pulp,
        Spoiled,
        Perfect,
        Uncalculated
    }
}
