/*
 * Builds one labelled group of filter tag buttons from a list of hashtag categories and reports
 * which of its tags are selected. CreateTagsForCategories asks the hashtag configuration for the
 * main hashtags of all recipes in those categories and sorts them by localized text. It hands them
 * to the tags area, then writes the group label. FilterTagButtons and SelectedTags read the tags
 * area each time they are called, so they always reflect the buttons currently in it.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Baking.GUI.PhoneUI.Bakedex
{
    public class FilterTagsGroup : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI groupNameLabel;

        [SerializeField] private FilterTagButton tagButtonPrefab;
        [SerializeField] private SimpleTagsArea tagsController;

        public List<FilterTagButton> FilterTagButtons
        {
            get
            {
                // Casts every tag held by the tags area to a FilterTagButton and returns a new
                // list on each call.
                return tagsController.Tags.Select(x => (x as FilterTagButton)).ToList();
            }
        }

        public List<string> SelectedTags
        {
            get
            {
                return FilterTagButtons.Where(x => x.IsSelected).Select(x => x.Tag).ToList();
            }
        }

        /// <summary>
        /// Sorting by the localized hashtag means button order depends on the current language.
        /// </summary>
        public void CreateTagsForCategories(List<string> hashtagCategories) 
        {
            List<string> tagsToCreate = Game.Configurations.Baking.HashtagsConfiguration.GetMainHashtagsFromAllRecipesFromCategories(hashtagCategories, true).OrderBy(x => Localization.GetBakingHashtag(x)).ToList();

            tagsController.CreateTags(tagsToCreate, false);

            SetGroupName(hashtagCategories);
        }

        /// <summary>
        /// Joins localized category names as a readable list ending in " #:". For ["A","B","C"],
        /// index 0 appends ", ", index 1 (Count - 2) appends " &amp; " and index 2 appends " #:",
        /// giving "A, B &amp; C #:". A single category gives "A #:" and an empty list leaves the
        /// label empty.
        /// </summary>
        public void SetGroupName(List<string> hashtagCategories)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < hashtagCategories.Count; ++i)
            {
                sb.Append(Localization.GetBakingHashtagCategory(hashtagCategories[i]));

                if(i < hashtagCategories.Count - 2)
                {
                    sb.Append(", ");
                }
                else if (i == hashtagCategories.Count - 2)
                {
                    sb.Append(" & ");
                }
                else
                {
                    sb.Append(" #:");
                }
            }

            groupNameLabel.text = sb.ToString();
        }
    }
}
