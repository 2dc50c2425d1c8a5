/*
 * Result of adding a product to the cutting machine as bit flags: Ok is zero, and each failure is
 * one bit from 2 upward, so several can combine.
 */
using System;

namespace Sushi {
    
    [Flags]
    public enum CuttingMachineProductAddResult {
        
        Ok = 0,
        DifferentProduct = (1 << 1),
        Unknown = (1 << 2),
        ProductNotValid = (1 << 3),
        ContainerDifferentProduct = (1 << 4),
        ContainerProductNotValid = (1 << 5),
        ContainerEmpty = (1 << 6),
    }
}
