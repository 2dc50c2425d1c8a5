/*
 * Shows a cake's baking hashtags in three groups: ingredients, taste merged with texture, and
 * special. Show sorts the hashtags by intensity. UpdateView then reduces them with
 * CalculateTopHashtags, splits the result by category from the hashtag configuration and rescales
 * intensities to percentages of the input total. Each panel gets at most two entries, and a
 * group's content is hidden when it has none. The nested TagContentPanel passes each hashtag's
 * name and intensity to its element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.Hovers
{
    public class CakeHoverTagsView : ProductHoverTab
    {
        [SerializeField] private TagContentPanel ingredientsTagsPanel;
        [SerializeField] private TagContentPanel tasteTagsPanel;
        [SerializeField] private TagContentPanel specialTagsPanel;
        [SerializeField] private GameObject ingredientsContent;
        [SerializeField] private GameObject tasteContent;
        [SerializeField] private GameObject specialContent;

        public void Show(List<BakingHashtag> bakingHashtags)
        {
            Show();

            // Puts the highest intensity first; for example, intensities 2, 5 and 3 become 5, 3
            // and 2.
            List<BakingHashtag> orderedHashtags = bakingHashtags.OrderByDescending(x => x.HashtagIntensity).ToList();
            UpdateView(orderedHashtags);
        }

        private void UpdateView(List<BakingHashtag> bakingHashtags)
        {
            Dictionary<string, float> topHashtags = BakingHashtag.CalculateTopHashtags(bakingHashtags.ToDictionary());

            // The categories are looked up by these fixed names in the hashtag configuration.
            HashtagCategoryData ingredientsCategory =
                Game.Configurations.Baking.HashtagsConfiguration.GetCategoryData("Ingredients");
            HashtagCategoryData tasteCategory =
                Game.Configurations.Baking.HashtagsConfiguration.GetCategoryData("Taste");
            HashtagCategoryData textureCategory =
                Game.Configurations.Baking.HashtagsConfiguration.GetCategoryData("Texture");
            HashtagCategoryData specialCategory =
                Game.Configurations.Baking.HashtagsConfiguration.GetCategoryData("Special");

            // Each category list keeps the top hashtags whose key is among that category's
            // available hashtags, built as new BakingHashtag objects.
            List<BakingHashtag> ingredientsHashtags = topHashtags.Where(x => ingredientsCategory.AvailableHashtags.Keys.Contains(x.Key))
                .Select(x => new BakingHashtag(x.Key, x.Value)).ToList();

            List<BakingHashtag> tasteHashtags = topHashtags.Where(x => tasteCategory.AvailableHashtags.Keys.Contains(x.Key))
                .Select(x => new BakingHashtag(x.Key, x.Value)).ToList();

            List<BakingHashtag> textureHashtags = topHashtags.Where(x => textureCategory.AvailableHashtags.Keys.Contains(x.Key))
                .Select(x => new BakingHashtag(x.Key, x.Value)).ToList();

            List<BakingHashtag> specialHashtags = topHashtags.Where(x => specialCategory.AvailableHashtags.Keys.Contains(x.Key))
                .Select(x => new BakingHashtag(x.Key, x.Value)).ToList();
            
            IEnumerable<BakingHashtag> allHashtags = 
                ingredientsHashtags.Union(tasteHashtags).Union(textureHashtags).Union(specialHashtags);

            // The sum covers all input hashtags, not only the top ones, so the percentages can
            // total less than 100. For example, an intensity of 3 out of a sum of 12 becomes 25.
            float allIntensitySum = bakingHashtags.Sum(x => x.HashtagIntensity);
            foreach (BakingHashtag element in allHashtags)
            {
                element.SetIntensity(element.HashtagIntensity/allIntensitySum * 100);
            }

            // Each group shows at most two hashtags.
            int takeSize = 2;
            List<BakingHashtag> ingredients = ingredientsHashtags.Take(takeSize).ToList();
            ingredientsTagsPanel.UpdateView(ingredients);
            // Hides the whole group when it has no entries.
            ingredientsContent.SetActive(ingredients.Count > 0);

            // Taste and texture share one panel, so their combined list is sorted again by
            // intensity before the top two are taken.
            List<BakingHashtag> taste = tasteHashtags.Union(textureHashtags).OrderByDescending(elem => elem.HashtagIntensity).Take(takeSize).ToList();
            tasteTagsPanel.UpdateView(taste);
            tasteContent.SetActive(taste.Count > 0);

            List<BakingHashtag> special = specialHashtags.Take(takeSize).ToList();
            specialTagsPanel.UpdateView(special);
            specialContent.SetActive(special.Count > 0);
        }

        [Serializable]
        public class TagContentPanel : UIContentPanel<CakeHoverTagsView, CakeHoverTagElement
            , BakingHashtag>
        {
            protected override void SetData(CakeHoverTagElement uiElement, BakingHashtag dataElement)
            {
                uiElement.SetData(dataElement.Hashtag, dataElement.HashtagIntensity);
            }
        }
    }
}
