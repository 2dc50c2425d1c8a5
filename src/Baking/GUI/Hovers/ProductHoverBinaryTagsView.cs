/*
 * Binary hashtag tab of the product hover: it activates itself and passes hashtag names to a
 * FormattedHashTagsArea. The part and product overloads look the names up by product ID in the
 * hashtag configuration, while the list overloads take the names directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Baking.GUI.Hovers
{
    public class ProductHoverBinaryTagsView : ProductHoverTab
    {
        [SerializeField] private FormattedHashTagsArea binaryHashTags;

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

        [Obsolete("Use Show(List<string> binaryHashtags) instead.")]
        public void Show(List<BakingHashtag> bakingHashtags)
        {
            Show();
            // Sorted by descending intensity, then reduced to the bare hashtag names.
            var sortedBinaryHashtags = bakingHashtags.OrderByDescending(x => x.HashtagIntensity).Select(x => x.Hashtag).ToList();
            UpdateView(sortedBinaryHashtags);
        }

        public void Show(List<string> binaryHashtags)
        {
            Show();
            // Names are shown in the order given, without sorting.
            UpdateView(binaryHashtags);
        }

        private void UpdateViewForProductID(int ID)
        {
            // The configuration lookup takes a list of IDs, so the single ID is wrapped in a
            // one-element list.
            List<string> hashtags = Game.Configurations.Baking.HashtagsConfiguration.GetBinaryHashtagsFromProducts(new List<int>() { ID });
            UpdateView(hashtags);
        }

        private void UpdateView(List<string> bakingHashtags)
        {
            binaryHashTags.CreateTags(bakingHashtags);
        }
    }
}
