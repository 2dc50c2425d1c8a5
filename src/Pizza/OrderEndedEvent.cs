/*
 * Callback that takes the PizzaOrder that ended.
 */
namespace Pizza {
    public delegate void OrderEndedEvent(PizzaOrder order);
}
