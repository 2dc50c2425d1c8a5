/*
 * Kinds of decoration input system, grouped by product form and size; SmallSizeSlice is the zero
 * value, so it is the default.
 */
namespace Pizza.Decoration {
    public enum PizzaDecorationInputSystemType {
        SmallSizeSlice,
        NormalSizeSlice,
        Topping,
        Sauce,
        Spice,
        SpiceMill,
        SmallSizeWhole,
        NormalSizeWhole,
        RollingPin
    }
}
