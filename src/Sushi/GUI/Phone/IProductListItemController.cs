/*
 * Manages the count for a shop list item that passes itself in: it reads the count, tries to lower
 * or raise it and gets a bool result, or triggers a special action.
 */
namespace Sushi.GUI.Phone {
    public interface IProductListItemController {
        
        int GetCount<T>(GUIShopListItem<T> caller) where T : ProductListItemData;
        bool ReduceCount<T>(GUIShopListItem<T> caller) where T : ProductListItemData;
        bool IncreaseCount<T>(GUIShopListItem<T> caller) where T : ProductListItemData;
        void SpecialAction<T>(GUIShopListItem<T> caller) where T : ProductListItemData;
    }
}
