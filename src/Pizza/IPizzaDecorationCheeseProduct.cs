/*
 * Cheese decoration product. It reports melting through a flag and two events that pass the
 * product itself, refreshes after taking heat (the refresh can be forced), and exposes the
 * renderer of its cheese surface.
 */
using UnityEngine;

namespace Pizza {
    public interface IPizzaDecorationCheeseProduct : IPizzaDecorationProduct
    {
        event System.Action<IPizzaDecorationCheeseProduct> MeltingBegan;
        event System.Action<IPizzaDecorationCheeseProduct> ThermalGoodnessRatioChanged;
        void RefreshAfterTakeHeat(bool forceRefresh = false);
        bool IsMelting { get; }
        MeshRenderer CheeseSurfaceMeshRenderer { get; }
    }
}
