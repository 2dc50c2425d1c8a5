/*
 * Archive list of regular served dishes, pulled from the dish-serve service and keyed by DishId,
 * so a dish id already shown is not added again. Details are built from the serve result by the
 * same factory used for order dishes.
 */
using System;

namespace Sushi.GUI.Phone.Orders
{
    [Serializable]
    public class RegularDishList : ArchivedDishList<RegularDishTileData>
    {
        private Func<RegularDishServeResult, RegularDishTileData> guiDataFromDish = CreateGuiData;
        private Func<RegularDishServeResult, int> idFromDish = GetId;
        protected override void UpdateDataInternal(ref bool anyAdded)
        {
            UpdateData(ref anyAdded, Game.CurrentSushiGameService.DishServe.RegularDishServeResults, idFromDish, guiDataFromDish);
        }

        private static RegularDishTileData CreateGuiData(RegularDishServeResult sourceData)
        {
            return new RegularDishTileData(sourceData);
        }
        
        private static int GetId(RegularDishServeResult serveResult) => serveResult.DishId;

        public static void ShowDishDetails(RegularDishServeResult serveResult)
        {
            ShowDishDetails(DetailsView.DishDetailsViewData.FromOrderServeResult(serveResult));
        }
    }
}
