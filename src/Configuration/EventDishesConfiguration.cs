/*
 * WinterDishes is filled from EventDishesConfigurationNode through
 * ListAggregatePropertyInitializer, and it starts as an empty list rather than null.
 */
using System.Collections.Generic;
using Configuration;

namespace Configuration
{
	[PropertyInitializeDefaultType(typeof(EventDishesConfigurationNode))]
	public class EventDishesConfiguration
	{
		[PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
		public List<int> WinterDishes { get; set; } = new List<int>();
	}
}
