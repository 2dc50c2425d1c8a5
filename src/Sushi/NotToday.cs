/*
 * A MultiplePerDayPerk that adds no data or behaviour of its own.
 */
namespace Sushi
{
    public class NotToday : MultiplePerDayPerk
    {
    }
}
