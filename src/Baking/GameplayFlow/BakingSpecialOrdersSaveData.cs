/*
 * Holds a snapshot of special-order state for saving: the order list, and the waiting-to-appear
 * map flattened into two parallel arrays in which each index pairs an order with its scheduled
 * time. After loading, it passes itself to the baking service's special orders and skips that step
 * when none are set. It writes no binary data.
 */
using System;
using System.Collections.Generic;

namespace Baking.GameplayFlow
{
	[Serializable]
	public class BakingSpecialOrdersSaveData : ISavePack
	{
		public List<IBakingSpecialOrder> allSpecialOrders = new List<IBakingSpecialOrder>();
		public IBakingSpecialOrder[] specialOrdersToAppear;
		public float[] specialOrdersToAppearTimes;
		
		public List<BakingSpecialOrderCheckoutData> specialOrdersCheckoutDataCollection = new List<BakingSpecialOrderCheckoutData>();

		public BakingSpecialOrdersSaveData()
		{
		}
		
		public BakingSpecialOrdersSaveData(IReadOnlyList<IBakingSpecialOrder> allOrders, IReadOnlyDictionary<IBakingSpecialOrder, float> ordersToAppear)
		{
			allSpecialOrders = new List<IBakingSpecialOrder>(allOrders);
			specialOrdersToAppear = new IBakingSpecialOrder[ordersToAppear.Count];
			specialOrdersToAppearTimes = new float[ordersToAppear.Count];

			int i = 0;
			// The shared index i keeps each order aligned with its time across both arrays.
			foreach (var pair in ordersToAppear)
			{
				specialOrdersToAppear[i] = pair.Key;
				specialOrdersToAppearTimes[i] = pair.Value;
				i++;
			}
		}

		public virtual void AfterLoad()
		{
			Game.Services.GetService<BakingService>().SpecialOrders?.ApplySaveData(this);
		}

		public virtual void BeforeSave()
		{
		}

		public virtual bool BinaryData(out int id, out byte[] data)
		{
			id = int.MinValue;
			data = null;
			return false;
		}

		public virtual void DeserializeBinary(Dictionary<int, byte[]> data)
		{
		}
	}
}
