/*
 * Data for a pending order tile. Accepting calls the supplied callback with this order's id, or
 * does nothing if no callback was given.
 */
namespace Sushi.GUI.Phone.Orders
{
    public class PendingOrderTileData : OrderTileData
    {
        private System.Action<int> OnAccept { get; }

        public PendingOrderTileData(int orderId, System.Action<int> onAccept) : base(orderId)
        {
            OnAccept = onAccept;
        }
        
        public void InvokeAccept()
        {
            OnAccept?.Invoke(OrderId);
        }
    }
}
