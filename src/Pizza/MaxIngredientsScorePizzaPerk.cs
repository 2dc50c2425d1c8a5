/*
 * Marker perk: once unlocked, ingredient scoring grants Gold without inspecting the pizza.
 */
namespace Pizza
{
    public class MaxIngredientsScorePizzaPerk : BasicPerk
    {
    }
}
