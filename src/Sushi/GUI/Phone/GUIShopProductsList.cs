/*
 * Drives one scrolling product list in the shop: it turns price data into row data, refreshes the
 * dynamic scroll view, and hands each row the item controller and price provider as the factory
 * creates it. Visibility is toggled through the canvas and raycaster, and gamepad input is routed
 * to the currently selected row.
 */
using CS.GUI;
using DSV.Defaults;
using Rewired;
using Sushi.Configuration;
using System.Collections.Generic;
using Configuration;
using UnityEngine;

namespace Sushi.GUI.Phone
{
    public class GUIShopProductsList : MonoBehaviour
    {
        [SerializeField] Canvas canvas;
        [SerializeField] UnityEngine.UI.GraphicRaycaster raycaster;

        [SerializeField] DSV.DynamicScrollView dynamicScrollView;
        [SerializeField] DSVDefaultItemFactory factory;

        DSVDefaultDataSource<ProductListItemData> dataSource = new DSVDefaultDataSource<ProductListItemData>();

        IProductListItemController itemController;
        IShopPricesProvider pricesProvider;

        public void Init(IProductListItemController itemController, IShopPricesProvider pricesProvider)
        {
            this.itemController = itemController;
            this.pricesProvider = pricesProvider;

            // Subscribing before the scroll view is initialized means rows created during that
            // call are also wired.
            factory.ItemCreated += FactoryOnItemCreated;
            dynamicScrollView.Init(dataSource, factory);
        }

        public void SetVisible(bool value)
        {
            canvas.enabled = value;
            // Disabling the raycaster as well keeps a hidden list from receiving pointer events.
            raycaster.enabled = value;
        }

        public void SetData(IEnumerable<PricesConfigurationData.PriceData> priceDataCollection)
        {
            // The data source's own list is cleared and refilled in place, then the view refreshes
            // from it.
            List<ProductListItemData> list = dataSource.List;
            list.Clear();

            foreach (var pd in priceDataCollection)
            {
                list.Add(new ProductListItemData(pd));
            }

            dynamicScrollView.Refresh();
        }

        void FactoryOnItemCreated(DSVItem item)
        {
            if (item is GUIShopListItem<ProductListItemData> listItem)
            {
                listItem.Init(itemController, pricesProvider);
            }
        }

        public void UpdateJoystickInput(InputButton invokeButton)
        {
            var selected = GUIJoystickScrollViewUpdater.UpdateSelected(dynamicScrollView);
            // Input is ignored unless the selected object is a shop row inside this scroll view.
            if (selected == null || !dynamicScrollView.Contains(selected) || !selected.TryGetComponent(out GUIShopListItem<ProductListItemData> selectedItem))
                return;

            if (Game.Input.UIHorizontal.GetButtonDown(AxisRange.Negative))
                selectedItem.ReduceCount();
            if (Game.Input.UIHorizontal.GetButtonDown(AxisRange.Positive))
                selectedItem.IncreaseCount();
            if (invokeButton.GetButtonDown())
                selectedItem.InvokeSpecialAction();
        }
    }
}
