/*
 * Presents the consumption of a ProductPart and signals completion through the finished callback,
 * which takes a ProductPart.
 */
using System;

namespace Consumption {
    public interface IContainerContentConsumptionAnimator
    {
        void PresentConsumption(ProductPart productPart, Action<ProductPart> finished);
    }
}
