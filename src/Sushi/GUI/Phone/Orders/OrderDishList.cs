/*
 * Archive list of order outcomes built from two sources, served order dishes and expired order
 * ids. Served results are added first, and both sources are keyed by the order's unique id, so an
 * id appears at most once in the list. Expired entries get an order time of -1 and no serve
 * result, which the tile shows as expired.
 */
using System;

namespace Sushi.GUI.Phone.Orders
{
    [Serializable]
    public class OrderDishList : ArchivedDishList<OrderDishTileData>
    {
        /// <summary>
        /// The delegates are created once per list and passed to the shared UpdateData helper for
        /// each source.
        /// </summary>
        private Func<OrderDishServeResult, OrderDishTileData> guiDataFromDish = CreateGuiData;
        private Func<OrderDishServeResult, int> idFromDish = GetId;
        private Func<int, OrderDishTileData> guiDataFromInt = CreateGuiData;
        private Func<int, int> idFromInt = GetId;

        protected override void UpdateDataInternal(ref bool anyAdded)
        {
            UpdateData(ref anyAdded, Game.CurrentSushiGameService.DishServe.OrderDishServeResults, idFromDish, guiDataFromDish);
            UpdateData(ref anyAdded, Game.CurrentSushiGameService.Orders.GetExpiredOrders(), idFromInt, guiDataFromInt);
        }

        protected override void RefreshList()
        {
            base.RefreshList();
        }
        
        private static OrderDishTileData CreateGuiData(OrderDishServeResult sourceData)
        {
            var orderTime = Game.CurrentSushiGameService.Orders.GetOrderCompletionTime(sourceData.OrderUniqueId);
            return new OrderDishTileData(sourceData, orderTime);
        }
        
        private static OrderDishTileData CreateGuiData(int expiredOrderId)
        {
            return new OrderDishTileData(expiredOrderId, -1f);
        }

        private static int GetId(OrderDishServeResult serveResult) => serveResult.OrderUniqueId;
        private static int GetId(int orderId) => orderId;

        public static void ShowDishDetails(OrderDishServeResult serveResult)
        {
            ShowDishDetails(DetailsView.DishDetailsViewData.FromOrderServeResult(serveResult));
        }
    }
}
