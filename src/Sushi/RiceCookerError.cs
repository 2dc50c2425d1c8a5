/*
 * Rice cooker errors as bit flags; None is zero, so several errors can combine.
 */
using System;

namespace Sushi {
    
    [Flags]
    public enum RiceCookerError {
        None,
        Empty = 1 << 0,
        Working = 1 << 1,
        Locked = 1 << 2,
        MissingEssentialIngredients = 1 << 3,
    }
}
