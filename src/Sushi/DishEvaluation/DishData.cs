/*
 * Pairs a dish's container with the read-only list of elements placed on it.
 */
using System.Collections.Generic;

namespace Sushi.DishEvaluation
{
	public class DishData
	{
		public Container DishContainer { get; }
		public IReadOnlyList<DishElement> DishElements { get; }

		public DishData(Container dishContainer, IReadOnlyList<DishElement> dishElements)
		{
			DishContainer = dishContainer;
			DishElements = dishElements;
		}
	}
}
