/*
 * Categories of product in a dish; the zero default is Vegan, and the enum has no None member.
 */
namespace Cardboards {
    public enum DishProductType
    {
        Vegan,
        Sea,
        Saucy,
        Spicy
    }
}
