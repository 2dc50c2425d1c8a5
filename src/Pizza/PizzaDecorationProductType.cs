/*
 * Forms of a decoration product: normal, sliced or grated; Normal is zero.
 */
namespace Pizza {
    public enum PizzaDecorationProductType {
        Normal,
        Sliced,
        Grated
    }
}
