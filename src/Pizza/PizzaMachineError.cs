/*
 * Bit flags for pizza machine errors that can be combined; for example Empty | Locked = 8 | 32 =
 * 40. None is 0.
 */
using System;

namespace Pizza {
    [Flags]
    public enum PizzaMachineError
    {
        None = 0, 
        BemarNotEmpty = 1, 
        CantAddAnyProductToBemar = 2,
        NoBemar = 4,
        Empty = 8,
        Working = 16,
        Locked = 32
    }
}
