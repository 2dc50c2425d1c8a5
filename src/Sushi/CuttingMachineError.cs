/*
 * Cutting machine errors as bit flags; None is zero, so several errors can combine.
 */
using System;

namespace Sushi {
    
    [Flags]
    public enum CuttingMachineError {
        None,
        ContainerNotEmpty = 1 << 0,
        NoContainer = 1 << 1,
        Empty = 1 << 2,
        Working = 1 << 3,
        Locked = 1 << 4,
    }
}
