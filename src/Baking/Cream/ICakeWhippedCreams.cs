/*
 * Holds a cake's combined cream components as a list, with add and remove operations and an event
 * that reports changes to that collection.
 */
namespace Baking.Cream
{
	using System;
	using System.Collections.Generic;

	public interface ICakeWhippedCreams
	{
		event Action OnCakeWhippedCreamsCollectionChanged;
		List<ICombinedCreamComponent> CombinedCreamComponentsCollection { get; }

		void Add(ICombinedCreamComponent creamComponent);
		void Remove(ICombinedCreamComponent creamComponent);
	}
}
