/*
 * A BasicPerk that adds no data or behaviour of its own.
 */
namespace Sushi
{
    public class SushiKnifeSpecialist : BasicPerk
    {
    }
}
