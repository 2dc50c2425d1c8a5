/*
 * Dish types a product can go into as bit flags; All is -1, so every bit is set.
 */
using System;

namespace Sushi {
    [Flags]
    public enum ProductUsability {
        None = 0,
        Maki = 1 << 0,
        Nigiri = 1 << 1,
        Sashimi = 1 << 2,
        Tempura = 1 << 3,
        All = -1
    }
}
