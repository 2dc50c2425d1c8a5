/*
 * Checks FilterSearchString. The query is split into terms with surrounding spaces ignored, an
 * item is kept only when every term appears in its text, and ignoreFilterPredicate keeps an item
 * regardless.
 */
using System.Linq;
using Xunit;

public class FilterSearchStringTests
{
	[Fact]
	public void EveryTermMustMatchUnlessThePredicateForcesTheElement()
	{
		var filter = new FilterSearchString<string>("  Tomato  soup ");
		var items = new[] { "Tomato Soup", "tomato salad", "Onion soup", "Pinned" };

		var shown = filter.FilterContent(items, s => s, ignoreCase: true, ignoreFilterPredicate: s => s == "Pinned").ToArray();

		Assert.Equal(new[] { "Tomato Soup", "Pinned" }, shown);
		// Case-sensitive, "Tomato Soup" lacks "soup" and "Onion soup" lacks "Tomato", and with no
		// predicate "Pinned" is not forced in.
		Assert.Empty(filter.FilterContent(items, s => s, ignoreCase: false).ToArray());
	}
}
