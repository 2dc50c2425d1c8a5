/*
 * Bit flags for dough machine errors. None is 0, and each other member has its own bit, so errors
 * can be combined.
 */
using System;

namespace Pizza {
    [Flags]
    public enum PizzaDoughMachineError
    {
        None = 0,
        NotIdle = 1,
        NotBlocked = 2,
        NotUnblocked = 4,
        Dividing = 8,
        NotIdleOrDividing = 16,
        UnwantedMovable = 32,
        Empty = 64,
        /// <summary>
        /// Combined value: NotIdle | NotUnblocked = 1 | 4 = 5, so either part can be tested with
        /// HasFlag.
        /// </summary>
        NotIdleUnblocked = NotIdle | NotUnblocked,
    }
}
