/*
 * Mastery belts, from None and White up to Black, in declared order.
 */
namespace Sushi {
    public enum MasteryBelt {
        None, White, Yellow, Orange, Green, Blue, Brown, Red, Black
    }
}
