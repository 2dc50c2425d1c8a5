/*
 * Source of a decoration product for the pizza decoration input. It exposes its GameObject,
 * product id, emptiness and entry flags, reports which input system type it needs, and is called
 * after it is placed on a pizza.
 */
using UnityEngine;

namespace Pizza.Decoration {
    public interface IPizzaDecorationInputProvider
    {
        GameObject gameObject { get; }
        int DecorationProductId { get; }
        bool IsEmpty { get; }
        bool IsRememberedByDecorationStand { get; }
        bool CanEnterDecoration { get; }

        PizzaDecorationInputSystemType GetInputType();
        void AfterOnPizzaPlace();
    }
}
