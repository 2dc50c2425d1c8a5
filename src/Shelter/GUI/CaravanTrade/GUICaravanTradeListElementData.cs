/*
 * Base model behind each trade list row. Subclasses supply the presentation fields, the raw price
 * and the action, and this class turns the raw price into buy and sell prices. It also decides
 * whether the action is allowed from stock and player cash. TriggerUpdate raises DataChanged so a
 * bound row can redraw.
 */
using UnityEngine;
using WI;

namespace Shelter.GUI.CaravanTrade
{
	public abstract class GUICaravanTradeListElementData
	{
		public const int NO_RAD = 0;
		public const int INFINITE_QUANTITY = -1;

		public event System.Action<GUICaravanTradeListElementData> DataChanged;

		public ShopItemOwnership Ownership { get; }

		public float HiddenPriceMultiplier { get; set; } = 1f;

		public bool IsDiscounted => DiscountAmount > 0;

		public int DiscountAmount { get; set; }

		/// <summary>
		/// Player-owned entries show the sell price, and everything else shows the buy price.
		/// Example: RawPrice 10, HiddenPriceMultiplier 1.5 and DiscountAmount 3 give BuyPrice
		/// max(1, ceil(15 - 3)) = 12 and SellPrice min(ceil(15 * 0.5) = 8, 12) = 8.
		/// </summary>
		public int DiscountedPrice => Ownership != ShopItemOwnership.Player ? BuyPrice : SellPrice;

		public abstract Sprite Icon { get; }

		public abstract string NameLocId { get; }

		public abstract string ExtrasShort { get; }

		public abstract string ExtrasLong { get; }

		public abstract bool IsQuantifiable { get; }

		public virtual int Quantity => VirtualQuantity;

		public int VirtualQuantity { get; set; }

		public bool IsInfinite => Quantity == INFINITE_QUANTITY;

		public abstract float RawPrice { get; }

		protected virtual float SellMultiplier => 0.5f;

		/// <summary>
		/// Floored at 1, so a discount larger than the price still leaves a price of 1.
		/// </summary>
		private int BuyPrice => Mathf.Max(1, Mathf.CeilToInt(RawPrice * HiddenPriceMultiplier - DiscountAmount));

		/// <summary>
		/// The discount is not subtracted here, but the result is capped at BuyPrice, so selling
		/// never pays more than buying costs.
		/// </summary>
		private int SellPrice => Mathf.Min(Mathf.CeilToInt(RawPrice * HiddenPriceMultiplier * SellMultiplier), BuyPrice);

		public abstract int RadiationLevel { get; }

		public abstract string SearchString { get; }

		public abstract bool IsNew { get; }

		public GUICaravanTradeListElementData(ShopItemOwnership ownership) { Ownership = ownership; }

		public virtual bool CanPerformAction() { return IsSufficientQuantity() && CanAfford(); }

		/// <summary>
		/// Passes for uncounted entries, for infinite stock (-1), or when at least one unit
		/// remains.
		/// </summary>
		public bool IsSufficientQuantity() { return !IsQuantifiable || IsInfinite || Quantity > 0; }

		/// <summary>
		/// Only caravan-owned entries are checked against player cash. Any other ownership is
		/// always affordable.
		/// </summary>
		public bool CanAfford()
		{
			return Ownership switch
			{
				ShopItemOwnership.Caravan => DiscountedPrice <= PlayerStats.Me.Cash,
				_ => true,
			};
		}

		public void TriggerUpdate() { DataChanged?.Invoke(this); }

		public abstract void Action();
	}
}
