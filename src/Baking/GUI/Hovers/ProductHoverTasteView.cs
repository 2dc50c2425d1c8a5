/*
 * Taste tab of the product hover: it lists which product groups, and how much of each, make up a
 * part and any companion parts. GetTastesOnProducts turns the part's virtual stats into group and
 * quantity entries and merges the companions' stats into them by product ID. The result goes to a
 * content panel that writes each entry into a ProductHoverTasteElement.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Baking.GUI.Hovers
{
    public class ProductHoverTasteView : ProductHoverTab
    {
        /// <summary>
        /// Pairs a product group with a quantity; the stats constructor looks up the group through
        /// ProductsManager.
        /// </summary>
        public class ProductGroupQuantity
        {
            public ProductGroup ProductGroup;
            public float Quantity;

            public ProductGroupQuantity(ProductPartStats productPartStats)
            {
                this.ProductGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(productPartStats.productID);
                this.Quantity = productPartStats.quantity;
            }

            public ProductGroupQuantity(ProductGroup productGroup, float quantity)
            {
                this.ProductGroup = productGroup;
                this.Quantity = quantity;
            }
        }

        [System.Serializable]
        public class TasteContentPanel : UIContentPanel<ProductHoverTasteView, ProductHoverTasteElement, ProductGroupQuantity>
        {
            protected override void SetData(ProductHoverTasteElement uIElement, ProductGroupQuantity dataElement)
            {
                uIElement.SetData(dataElement.ProductGroup, dataElement.Quantity);
            }
        }

        [SerializeField] private TasteContentPanel tastePanel;

        /// <summary>
        /// Passes through the panel's content height.
        /// </summary>
        public float ContentHeight => tastePanel.ContentHeight;

        public void Show(ProductPart productPart, List<ProductPart> others = null)
        {
            Show();
            UpdateView(GetTastesOnProducts(productPart, others));
        }

        private void UpdateView(List<ProductGroupQuantity> tastes)
        {
            tastePanel.UpdateView(tastes);
        }

        private List<ProductGroupQuantity> GetTastesOnProducts(ProductPart productPart, List<ProductPart> others = null)
        {
            // Entries from the main part are taken as they are, one per stats entry.
            List<ProductGroupQuantity> tastes = productPart.virtualProductPartStats.Select(pps => new ProductGroupQuantity(pps)).ToList();

            // With no companions only the main part's stats appear.
            if (others != null)
            {
                foreach (ProductPart pp in others)
                {
                    foreach (ProductPartStats stats in pp.virtualProductPartStats)
                    {
                        // Companion stats merge into the first entry with the same group id: a
                        // part with 5 of one group plus a companion with 3 of it and 2 of another
                        // gives 8 and a new entry of 2.
                        var presentTaste = tastes.FirstOrDefault(x => x.ProductGroup.id == stats.productID);
                        if (presentTaste == null) tastes.Add(new ProductGroupQuantity(stats)); //add new taste if missing
                        else presentTaste.Quantity += stats.quantity;
                    }
                }
            }
            return tastes;
        }
    }
}
