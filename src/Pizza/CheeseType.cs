/*
 * Kinds of cheese; None is the zero value, so it is the default.
 */
namespace Pizza {
    public enum CheeseType
    {
        None,
        Mozzarella,
        Gorgonzola,
        Parmesan,
        Cheddar,
        Ricotta,
        AgedMozzarella,
        Provolone,
        Taleggio,
    }
}
