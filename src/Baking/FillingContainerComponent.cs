/*
 * Exposes an InfiniteFluidProduct on the same object as a filling container and lets a filling
 * decoration tool draw from it. FillTool moves at most the tool's remaining room out of the
 * product's quantity. The owner is fetched in Start, so the properties and FillTool depend on
 * Start having run.
 */
using UnityEngine;

namespace Baking
{
	/// <summary>
	/// This product behaviour gives us Fillings Container.
	/// It require Infinite Fluid Product.
	/// </summary>
	[RequireComponent(typeof(InfiniteFluidProduct))]
	public class FillingContainerComponent : MonoBehaviour
	{
		[Header("Filling Container Component")]
		private InfiniteFluidProduct owner = null;

		public float CurrentCapacity
		{
			get{ return owner.Quantity;	}
			// The setter truncates to int, so 7.6 left after a subtraction is stored as 7.
			set { owner.Quantity = (int)value; }
		}

		public int ProductID
		{
			get{ return owner.ID; }
		}

		public bool IsOpened
		{
			get { return owner.IsOpened; }
		}

		private void Start()
		{
			owner = GetComponent<InfiniteFluidProduct>();
		}

		public void OpenCloseContainer()
		{
			owner.OpenCloseBottle(null);
		}

		/// <summary>
		/// Called by filling decoration tool
		/// </summary>
		public float FillTool(FillingDecorationTool tool)
		{
			float amount = tool.LeftCapacity;
			
			if (amount <= 0)
				return 0;

			float toFill;
			// toFill is the smaller of stock and tool room: stock 5 and room 8 gives 5, leaving 0.
			if (CurrentCapacity >= amount)
				toFill = amount;
			else
				toFill = CurrentCapacity;
			
			CurrentCapacity -= toFill;
			// The transmission rate is refreshed after the quantity drops and before the tool
			// receives the amount.
			owner.ChangeTransmissionRate();
			tool.AddFilling(toFill, this);
			
			return toFill;
		}
	}
}
