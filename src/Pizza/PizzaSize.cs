/*
 * Size flags that can be combined; for example Small | Big = 1 | 4 = 5. No member is 0, so
 * default(PizzaSize) matches no named size.
 */
using System;

namespace Pizza {
    [Flags]
    public enum PizzaSize {
        Small = 1,
        Medium = 2,
        Big = 4
    }
}
