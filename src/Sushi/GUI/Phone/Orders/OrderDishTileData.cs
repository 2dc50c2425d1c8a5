/*
 * Immutable tile data for one archived order: either a served order with its serve result, or an
 * expired order with only an id. Rewards, rating and details come from the serve result and fall
 * back to zero when there is none. The title is looked up from the order manager on every read.
 */
namespace Sushi.GUI.Phone.Orders
{
    public readonly struct OrderDishTileData : IArchiveTileData
    {
        public int Id => OrderId;
        
        public int OrderId { get; }
        public float OrderTime { get; }

        public int RewardedXp => dishServeResult?.ExpReward ?? 0;
        /// <summary>
        /// The money reward is truncated to an int, so 12.9 becomes 12.
        /// </summary>
        public int RewardedCash => (int)(dishServeResult?.MoneyReward ?? 0);
        public float Rating => dishServeResult?.DishEvaluationData.Score ?? 0f;

        public bool CanShowDetails => dishServeResult != null;

        public string TitleLocId
        {
            get
            {
                if (Game.CurrentSushiGameService.Orders.TryGetOrderData(OrderId, out var orderData))
                {
                    return orderData.Set.LocalizationId;
                }
                
                // If the order manager has no data for this id, the title is an empty string.
                return string.Empty;
            }
        }

        private readonly OrderDishServeResult dishServeResult;

        public OrderDishTileData(OrderDishServeResult dishServeResult, float orderTime)
        {
            this.dishServeResult = dishServeResult;
            OrderId = dishServeResult.OrderUniqueId;
            OrderTime = orderTime;
        }
        
        public OrderDishTileData(int orderId, float orderTime)
        {
            OrderId = orderId;
            OrderTime = orderTime;
            this.dishServeResult = null;
        }

        public void ShowDetails()
        {
            // Expired entries hold a null result. Through the tile this is reached only when
            // CanShowDetails is true, because the info button is hidden otherwise.
            OrderDishList.ShowDishDetails(dishServeResult);
        }
    }
}
