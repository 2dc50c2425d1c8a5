/*
 * Pizza component that is given its owner PizzaBase and saves itself to a PizzaComponentSave.
 */
using Pizza.Saves;

namespace Pizza {
    public interface IPizzaComponent
    {
        void SetOwnerPizza(PizzaBase pizzaBase);
        PizzaComponentSave Save();
    }
}
