/*
 * Holds the known special orders as a list and, separately, a map from orders waiting to appear to
 * their scheduled time in seconds. Lookups filter the list by state and dates. Orders in state
 * None with a past scheduled time are ready to appear, Ongoing orders are the ones reaching
 * checkout, and Pending orders can be dropped in bulk. Both collections are exposed read-only, and
 * SetAllSpecialOrders copies its input so the caller's list is not shared.
 */
using System;
using System.Collections.Generic;

namespace Baking.GameplayFlow
{
	public class BakingSpecialOrdersCollection
	{
		private List<IBakingSpecialOrder> allSpecialOrders = new List<IBakingSpecialOrder>();
		/// <summary>
		/// Keys rely on the order type's equality and hashing, so one order can hold only one
		/// scheduled time.
		/// </summary>
		private Dictionary<IBakingSpecialOrder, float> specialOrdersToAppear = new Dictionary<IBakingSpecialOrder, float>();

		public IReadOnlyList<IBakingSpecialOrder> AllSpecialOrdersRead
		{
			get { return allSpecialOrders; }
		}

		public IReadOnlyDictionary<IBakingSpecialOrder, float> SpecialOrdersToAppear
		{
			get { return specialOrdersToAppear; }
		}

		public void SetAllSpecialOrders(List<IBakingSpecialOrder> allSpecialOrders)
		{
			this.allSpecialOrders = new List<IBakingSpecialOrder>(allSpecialOrders);
		}
		
		public bool InsertSpecialOrderToAppear(IBakingSpecialOrder bakingSpecialOrder, float appearanceTimeInSeconds)
		{
			// A duplicate insert returns false and keeps the time already stored.
			if (!specialOrdersToAppear.ContainsKey(bakingSpecialOrder))
			{
				specialOrdersToAppear.Add(bakingSpecialOrder, appearanceTimeInSeconds);
				return true;
			}

			return false;
		}
		
		public void RemoveSpecialOrderToAppear(IBakingSpecialOrder bakingSpecialOrder)
		{
			if (specialOrdersToAppear.ContainsKey(bakingSpecialOrder))
			{
				specialOrdersToAppear.Remove(bakingSpecialOrder);
			}
		}

		public void RemoveAllSpecialOrdersToAppear()
		{
			specialOrdersToAppear.Clear();
		}

		public void RemoveAllPendingOrders()
		{
			for (int i = 0; i < allSpecialOrders.Count; i++)
			{
				if (allSpecialOrders[i].OrderState == SpecialOrderState.Pending)
				{
					allSpecialOrders.RemoveAt(i);
					// Stepping the index back after RemoveAt makes the loop revisit the slot the
					// next order shifted into; without it, the second of two adjacent Pending
					// orders would be skipped and left in place.
					i--;
				}
			}
		}
		
		public bool RemoveSpecialOrder(string specialOrderUniqueID)
		{
			// An unknown ID makes FindSpecialOrder return null, and removing null returns false
			// unless the list holds a null entry.
			return allSpecialOrders.Remove(FindSpecialOrder(specialOrderUniqueID));
		}
		
		public void InsertActiveSpecialOrder(IBakingSpecialOrder bakingSpecialOrder)
		{
			// Inserting an order that is already present does nothing.
			if (!allSpecialOrders.Contains(bakingSpecialOrder))
			{
				allSpecialOrders.Add(bakingSpecialOrder);
			}
		}

		/// <summary>
		/// The comparison is strict, so an order scheduled exactly at the current time does not
		/// count yet; only orders that have not appeared yet (state None) qualify.
		/// </summary>
		public bool HasAnyOrderToAppear(float currentTimeInSeconds)
		{
			foreach (var pair in specialOrdersToAppear)
			{
				if (pair.Key.OrderState == SpecialOrderState.None && pair.Value < currentTimeInSeconds)
				{
					return true;
				}
			}

			return false;
		}
		
		public List<IBakingSpecialOrder> FindSpecialOrdersToAppear(float currentTimeInSeconds)
		{
			List<IBakingSpecialOrder> specialOrdersToAppear = new List<IBakingSpecialOrder>();
			
			foreach (var pair in this.specialOrdersToAppear)
			{
				// Applies the same None state and strict time test as HasAnyOrderToAppear, so this
				// list is non-empty exactly when that method returns true.
				if (pair.Key.OrderState == SpecialOrderState.None && pair.Value < currentTimeInSeconds)
				{
					specialOrdersToAppear.Add(pair.Key);
				}
			}

			return specialOrdersToAppear;
		}
		
		public IBakingSpecialOrder FindEarliestOrderToAppear()
		{
			IBakingSpecialOrder earliestOrderToAppear = null;
			float earliestOrderTime = float.MaxValue;
			
			foreach (var pair in specialOrdersToAppear)
			{
				if (pair.Key.OrderState != SpecialOrderState.None)
				{
					continue;
				}

				// The null check lets the first waiting entry win even if its time equals
				// float.MaxValue.
				if (earliestOrderToAppear == null || pair.Value < earliestOrderTime)
				{
					earliestOrderToAppear = pair.Key;
					earliestOrderTime = pair.Value;
				}
			}

			return earliestOrderToAppear;
		}
		
		public IBakingSpecialOrder FindEarliestOrderToCheckout()
		{
			IBakingSpecialOrder earliestOrderToAppear = null;
			
			foreach (var order in allSpecialOrders)
			{
				if (order.OrderState != SpecialOrderState.Ongoing)
				{
					continue;
				}

				// The strict comparison keeps the earlier list entry when two Ongoing orders share
				// a checkout begin date; null is returned when none are Ongoing.
				if (earliestOrderToAppear == null || order.RealizationCheckoutBeginDate < earliestOrderToAppear.RealizationCheckoutBeginDate)
				{
					earliestOrderToAppear = order;
				}
			}

			return earliestOrderToAppear;
		}
		
		public IBakingSpecialOrder FindSpecialOrder(string orderUniqueID)
		{
			// Returns the first order with a matching ID in list order, or null.
			return allSpecialOrders.Find(element => element.OrderUniqueID == orderUniqueID);
		}
		
		public IBakingSpecialOrder FindSpecialOrder(string orderUniqueID, SpecialOrderState specialOrderState)
		{
			return allSpecialOrders.Find(element => element.OrderUniqueID == orderUniqueID && element.OrderState == specialOrderState);
		}

		public List<IBakingSpecialOrder> FindDateSpecialOrders(DateTime dayDateTime)
		{
			List<IBakingSpecialOrder> specialOrders = new List<IBakingSpecialOrder>();

			foreach (var specialOrder in allSpecialOrders)
			{
				// Only the calendar day is compared, so any time on that day matches, for orders
				// in every state.
				if (specialOrder.RealizationDate.Date == dayDateTime.Date)
				{
					specialOrders.Add(specialOrder);
				}
			}

			return specialOrders;
		}

		public List<IBakingSpecialOrderRead> FindSpecialOrdersByState(SpecialOrderState specialOrderState)
		{
			List<IBakingSpecialOrderRead> specialOrders = new List<IBakingSpecialOrderRead>();

			foreach (var specialOrder in allSpecialOrders)
			{
				if (specialOrder.OrderState == specialOrderState)
				{
					specialOrders.Add(specialOrder);
				}
			}

			return specialOrders;
		}

		public IBakingSpecialOrder FindSpecialOrderToCheckout(DateTime currentDateTime)
		{
			foreach (var specialOrder in allSpecialOrders)
			{
				// Returns the first qualifying order in list order, not the one with the earliest
				// checkout begin date, and the current time must be strictly after that date.
				if (specialOrder.OrderState == SpecialOrderState.Ongoing && currentDateTime > specialOrder.RealizationCheckoutBeginDate)
				{
					return specialOrder;
				}
			}

			return null;
		}
		
		public List<IBakingSpecialOrder> FindNotCheckoutedSpecialOrders(DateTime currentDateTime)
		{
			List<IBakingSpecialOrder> notCheckoutedSpecialOrders = new List<IBakingSpecialOrder>();

			foreach (var specialOrder in allSpecialOrders)
			{
				// Uses the realization date rather than the checkout begin date, so an order is
				// listed only once its realization time has passed while it is still Ongoing.
				if (specialOrder.OrderState == SpecialOrderState.Ongoing && specialOrder.RealizationDate < currentDateTime)
				{
					notCheckoutedSpecialOrders.Add(specialOrder);
				}
			}

			return notCheckoutedSpecialOrders;
		}
	}
}
