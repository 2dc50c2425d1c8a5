/*
 * Immutable tile data wrapping one regular serve result. Every property reads the wrapped result
 * when it is accessed. The archive list sorts these entries by Id, which is the dish id.
 */
namespace Sushi.GUI.Phone.Orders
{
    public readonly struct RegularDishTileData : IArchiveTileData
    {
        public int Id => dishServeResult.DishId;
        
        public int XpReward => dishServeResult.ExpReward;
        /// <summary>
        /// The money reward is truncated to an int for display.
        /// </summary>
        public int MoneyReward => (int)dishServeResult.MoneyReward;
        public float Rating => dishServeResult.DishEvaluationData.Score;
        public string TitleLocId => dishServeResult.GetDishLocId();

        private readonly RegularDishServeResult dishServeResult;

        public RegularDishTileData(RegularDishServeResult dishServeResult)
        {
            this.dishServeResult = dishServeResult;
        }

        public void ShowDetails()
        {
            RegularDishList.ShowDishDetails(dishServeResult);
        }
    }
}
