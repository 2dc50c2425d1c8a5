/*
 * Reports which entry system type a decoration uses.
 */
namespace Pizza.Decoration {
    public interface PizzaDecorationEntryProvider
    {
        PizzaDecorationEntrySystemType DecorationEntryType { get; }
    }
}
