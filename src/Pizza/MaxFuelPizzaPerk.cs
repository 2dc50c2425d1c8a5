/*
 * Declares a perk type with no members of its own beyond BasicPerk.
 */
namespace Pizza
{
    public class MaxFuelPizzaPerk : BasicPerk
    {
    }
}
