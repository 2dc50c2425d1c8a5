/*
 * Callback that takes the PizzaOrder that started.
 */
namespace Pizza {
    public delegate void OrderStartedEvent(PizzaOrder order);
}
