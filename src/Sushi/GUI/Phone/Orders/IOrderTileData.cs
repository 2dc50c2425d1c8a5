/*
 * Data for an order tile: its order id, time left and maximum duration.
 */
using Sushi;

namespace Sushi.GUI.Phone.Orders {
    
    public interface IOrderTileData {
        int OrderId { get; }
        float RemainingTime { get; }
        float MaxDuration { get; }
    }
}
