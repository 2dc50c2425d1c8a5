/*
 * Bit flags for the result of adding a product. Ok is 0, and results can be combined; for example
 * WrongMass | DifferentProduct = 2 | 4 = 6.
 */
using System;

namespace Pizza {
    [Flags]
    public enum PizzaMachineProductAddResult
    {
        Ok = 0, 
        WrongMass = 2, 
        DifferentProduct = 4,
        Unknown = 8,
        ProductNotValid = 16,
        ContainerDifferentProduct = 32,
        ContainerProductNotValid = 64
    }
}
