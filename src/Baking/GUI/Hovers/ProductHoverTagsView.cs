/*
 * Hashtag tab of the product hover: it activates itself, gets a product's hashtags from the
 * products configuration and passes them, strongest first, to a content panel. The panel's SetData
 * writes icon, name and intensity into each ProductHoverTagElement. The part, product and group
 * overloads all resolve to a lookup by product ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking.GUI.Hovers
{
    public class ProductHoverTagsView : ProductHoverTab
    {
        [Serializable]
        public class TagContentPanel : UIContentPanel<ProductHoverTagsView, ProductHoverTagElement, BakingHashtag>
        {
            protected override void SetData(ProductHoverTagElement uIElement, BakingHashtag dataElement)
            {
                // The strength icon is picked from the configuration for the hashtag's intensity,
                // which is also passed on for the text color.
                uIElement.SetData(Game.Configurations.Baking.HashtagsConfiguration.GetStrengthIcon(dataElement.HashtagIntensity), dataElement.Hashtag, dataElement.HashtagIntensity);
            }
        }

        [SerializeField] private TagContentPanel tagPanel = new TagContentPanel();

        public void Show(ProductPart product)
        {
            Show();
            UpdateViewForProductID(product.ID);
        }

        public void Show(Product product)
        {
            Show();
            UpdateViewForProductID(product.ID);
        }

        public void Show(ProductGroup product)
        {
            Show();
            UpdateViewForProductID(product.id);
        }

        public void Show(List<BakingHashtag> bakingHashtags)
        {
            Show();
            // Sorted by descending intensity, so intensities 0.2, 0.9 and 0.5 show as 0.9, 0.5,
            // 0.2.
            List<BakingHashtag> sortedBakingHashtags = bakingHashtags.OrderByDescending(x => x.HashtagIntensity).ToList();
            UpdateView(sortedBakingHashtags);
        }

        private void UpdateViewForProductID(int ID)
        {
            // Same ordering as the list overload: strongest hashtags first.
            List<BakingHashtag> serializedHashtags = Game.Configurations.Baking.Products.FindProductHashtags(ID).
                OrderByDescending(x => x.HashtagIntensity).ToList();
            UpdateView(serializedHashtags);
        }

        private void UpdateView(List<BakingHashtag> bakingHashtags)
        {
            tagPanel.UpdateView(bakingHashtags);
        }
    }
}
