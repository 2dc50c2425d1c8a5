/*
 * Entry system types for decoration; Normal is the zero value, so it is the default.
 */
namespace Pizza.Decoration {
    public enum PizzaDecorationEntrySystemType
    {
        Normal,
        RollingPin
    }
}
