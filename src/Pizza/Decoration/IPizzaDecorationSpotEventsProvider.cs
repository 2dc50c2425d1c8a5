/*
 * Receives notice before and after the pizza decoration spot changes.
 */
namespace Pizza.Decoration {
    public interface IPizzaDecorationSpotEventsProvider
    {
        void OnBeforePizzaDecorationSpotChanged();
        void OnAfterPizzaDecorationSpotChanged();
    }
}
