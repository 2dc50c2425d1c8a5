/*
 * Dish ratings, ordered from None and Bad up to Perfect.
 */
namespace Sushi {
    public enum DishRating {
        None, Bad, Good, Great, Perfect
    }
}
