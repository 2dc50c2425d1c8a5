/*
 * Snapshot of a finalized menu: fame level, selected recipes as integers, cooking points,
 * promotion counts and day.
 */
using System.Collections.Generic;

public struct MenuFinalizedDetails
{
	public int fameLevel;

	public List<int> selectedRecipes;

	public int cookingPoints;

	public int promotedProducts;

	public int productsEligibleToBePromoted;

	public int day;
}
