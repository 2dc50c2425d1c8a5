/*
 * Base data for live order tiles. It stores only the order id and reads the remaining and maximum
 * time from the current order manager on every access.
 */
namespace Sushi.GUI.Phone.Orders
{
    public abstract class OrderTileData : IOrderTileData
    {
        public int OrderId { get; }

        public float RemainingTime => Game.CurrentSushiGameService.Orders.GetOrderRemainingTime(OrderId);
        public float MaxDuration => Game.CurrentSushiGameService.Orders.GetOrderMaxDuration(OrderId);

        protected OrderTileData(int orderId)
        {
            OrderId = orderId;
        }
    }
}
