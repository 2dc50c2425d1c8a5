/*
 * Exposes loose product parts read-only, both as a list and as an int-keyed float amount map, plus
 * the id with the most quantity and events for added and removed parts.
 */
using System;
using System.Collections.Generic;

public interface ILooseObjectsHolder
{
	event Action<ProductPartLooseComponent> LooseProductAdded;

	event Action<ProductPartLooseComponent> LooseProductsRemoved;

	int MostQuantityProductID { get; }

	IReadOnlyList<ProductPartLooseComponent> LooseProductsRead { get; }

	IReadOnlyDictionary<int, float> LooseProductsAmountRead { get; }
}
