/*
 * Callback that takes the previous order and the new order that replaces it.
 */
namespace Pizza {
    public delegate void OrderRerolledEvent(PizzaOrder order, PizzaOrder newOrder);
}
